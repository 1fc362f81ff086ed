/*
 * Pulls one vertex attribute out of an interleaved float buffer into its own array and reshapes it
 * into Vector2 or Vector3 arrays. Extract must run before any of the ExtractedData getters, which
 * otherwise find no data.
 */
using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJInterleavedData
	{
		public enum DataAttributes
		{
			POSITION,
			NORMAL,
			COLOR,
			TEXCOORD0,
			TEXCOORD1
		}

		private int startIndex;

		private int dataSize;

		private DataAttributes attribute;

		private float[] extractedData;

		public AlbetiaG3DJInterleavedData(int startIndex, int dataSize, DataAttributes attribute)
		{
			this.startIndex = startIndex;
			this.dataSize = dataSize;
			this.attribute = attribute;
		}

		public void Extract (ref float[] interleavedData, int stride)
		{
			int size = interleavedData.Length;
			// Example: 16 floats with stride 8 hold two vertices; a two-float attribute starting
			// at 6 copies indices 6, 7, 14 and 15 into a four-float array.
			int dSize = (size / stride) * dataSize;
			extractedData = new float[dSize];

			int cnt = 0;
			for (int i = startIndex; i < size; i += stride) {
				for (int j = 0; j < dataSize; ++j) {
					extractedData [cnt] = interleavedData [i + j];
					++cnt;
				}
			}
		}

		public float[] ExtractedData {
			get {
				return extractedData;
			}
		}

		/// <summary>
		/// Builds a fresh array on every access, so callers should keep the result rather than read
		/// it repeatedly in a loop.
		/// </summary>
		public Vector3[] ExtractedDataV3
		{
			get {
				return ToVector3 ();
			}
		}

		public Vector2[] ExtractedDataV2
		{
			get {
				return ToVector2 ();
			}
		}

		public DataAttributes Attribute {
			get {
				return attribute;
			}
		}

		Vector3[] ToVector3()
		{
			int size = extractedData.Length;
			Vector3[] vector = new Vector3[size / 3];

			for (int i = 0; i < size; i += 3) {
				vector [i / 3].Set (extractedData [i], extractedData [i + 1], extractedData [i + 2]);
			}

			return vector;
		}

		Vector2[] ToVector2()
		{
			int size = extractedData.Length;
			Vector2[] vector = new Vector2[size / 2];

			for (int i = 0; i < size; i += 2) {
				vector [i / 2].Set (extractedData [i], extractedData [i + 1]);
			}

			return vector;
		}
	}
}
