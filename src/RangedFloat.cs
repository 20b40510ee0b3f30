using System;

/// <summary>
/// A range to pick a random value from; MinMaxRangeAttribute gives a field its bounds.
/// </summary>
[Serializable]
public struct RangedFloat {
	public float minValue;
	public float maxValue;
}
