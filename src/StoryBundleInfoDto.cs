/*
 * Holds a bundle's id and story popup caption from a dictionary, converting bundle_id with
 * Convert.ToInt32 and casting the caption to string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryBundleInfoDto{
	private int bundleId;
	private string bundlStoryPopupCaption;

	public StoryBundleInfoDto(IDictionary<string,object> data){
		this.bundleId = Convert.ToInt32(data["bundle_id"]);
		this.bundlStoryPopupCaption = (string)data["bundle_story_popup_caption"];
	}

	public int BundleId {
		get {
			return this.bundleId;
		}
	}

	public string BundlStoryPopupCaption {
		get {
			return bundlStoryPopupCaption;
		}
	}

}
