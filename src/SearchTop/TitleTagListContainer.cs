using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SearchTop;

namespace SearchTop
{
	public class TitleTagListContainer : MonoBehaviour
	{
		[SerializeField] GameObject _root;
		[SerializeField] GameObject _tagButtonPrefab;
		GameObject tagItemObj;

		float _iniX;
		float _X;
		float _Y;
		float _Width = 430f;
		
		float _perX = 10;
		float _perY = 40;

		/// <summary>
		/// Counts line breaks; LineUp never resets it, so repeated calls add to the total.
		/// </summary>
		internal int _lineCount;
		

		public void LineUp(IList tagIdList)
		{
			_Y = 0;
			_X = 0;

			List<SearchTagDto.Tag> tagList = SearchTagDao._Dto.m_Response._tags;

			int listCount = 0;
			foreach(int pos in tagIdList){
				foreach (SearchTagDto.Tag tag in tagList)
				{
					if (tag.m_search_tag_id == pos)
					{
			
						tagItemObj = Instantiate(_tagButtonPrefab);
						tagItemObj.transform.parent = _root.transform;
						tagItemObj.transform.localScale = Vector3.one;
						
						TagButtonItem setFunc = tagItemObj.GetComponent<TagButtonItem>();
						float lblWidth = setFunc.titleTagLabelSet(tag);
						
						// Wraps before placing when the label would overflow, e.g. _X 400 plus
						// width 50 exceeds 430.
						if( _X + lblWidth > _Width) {
							_X = _iniX;
							_Y -= _perY;				
							_lineCount++;
						}
						
						tagItemObj.name = tag.name;
						tagItemObj.transform.localPosition = new Vector3(_X, _Y, 0);
						_X += lblWidth + _perX;
						// Also wraps after placing once the advanced position passes the width.
						if (_X > _Width) {
							_X = _iniX;
							_Y -= _perY;		
							_lineCount++;
						}
						
						EventDelegate del = new EventDelegate(UIController.Singleton(), "Tab_SwithToSearchTitle");
						// The button passes its own tag id as the first parameter of the click
						// callback.
						del.parameters[0].value = pos;
						UIEventTrigger trigger = tagItemObj.transform.Find("Btn").GetComponent<UIEventTrigger>();		
						trigger.onClick.Add(del);
						
						listCount ++;
					}
				}
			}
		}
	}
}
