/*
 * Abstract PropertyAttribute base that gives derived attributes two string settings, dataField and
 * startsWith, each empty unless set.
 */
using UnityEngine;

namespace Spine.Unity
{
	public abstract class SpineAttributeBase : PropertyAttribute
	{
		public string dataField = string.Empty;
		public string startsWith = string.Empty;
	}
}
