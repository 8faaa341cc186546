/*
 * Wraps one bundle row, given as a string-keyed dictionary, in read-only integer fields. It pairs
 * a bundle id with a gstory id and a sort number.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class MBundleGetItemDto{
	private int bundleGetItemId;
	private int bundleId;
	private int gstoryId;
	private int sortNumber;

	public MBundleGetItemDto(IDictionary<string, object> data)
	{
		// All four keys are required. A missing key throws KeyNotFoundException, and a value
		// Convert.ToInt32 cannot read throws at construction.
		bundleGetItemId = Convert.ToInt32(data["bgiid"]);
		bundleId		= Convert.ToInt32(data["bid"]);
		gstoryId		= Convert.ToInt32(data["gsid"]);
		sortNumber		= Convert.ToInt32(data["sort"]);
	}

    public int BundleGetItemId
    {
        get { return bundleGetItemId; }
    }
    public int BundleId
    {
        get { return bundleId; }
    }
    public int GstoryId
    {
        get { return gstoryId; }
    }
    public int SortNumber
    {
        get { return sortNumber; }
    }
}
