using UnityEngine;

/// <summary>
/// The element names of the earlier unit meta data, kept as constants of MUnit.enumUnitElement so
/// that code written against them compares with MUnit.UnitElement.
/// </summary>
public class BrUnitMetaUnitPlus {

	public static class ELEMENT_TYPE {
		public const MUnit.enumUnitElement NONE = MUnit.enumUnitElement.eNoElement;
		public const MUnit.enumUnitElement FIRE = MUnit.enumUnitElement.eRED;
		public const MUnit.enumUnitElement WATER = MUnit.enumUnitElement.eBLUE;
		public const MUnit.enumUnitElement WOOD = MUnit.enumUnitElement.eGREEN;
		public const MUnit.enumUnitElement DARK = MUnit.enumUnitElement.ePURPLE;
		public const MUnit.enumUnitElement LIGHT = MUnit.enumUnitElement.eYELLOW;
	}
}
