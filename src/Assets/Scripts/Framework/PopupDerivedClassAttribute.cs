using System;
using UnityEngine;

namespace UniFramework
{
	/// <summary>
	/// Marks a string field that holds the name of a class derived from the given type (a drop-down in the editor).
	/// </summary>
	public class PopupDerivedClassAttribute : PropertyAttribute
	{
		public PopupDerivedClassAttribute(Type baseType)
		{
		}
	}
}
