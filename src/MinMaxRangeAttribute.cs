/*
 * Holds a min and max bound; SimpleAudioEvent tags pitch with 0 to 2.
 */
using System;

public class MinMaxRangeAttribute : Attribute {
	public float Min { get; private set; }
	public float Max { get; private set; }

	public MinMaxRangeAttribute(float min, float max) {
		Min = min;
		Max = max;
	}
}
