/*
 * Holds one mesh part, which is its ID, a primitive type and the index array read from JSON.
 */
using UnityEngine;

namespace Albetia
{
	public class AlbetiaG3DJMeshPart
	{
		private string partID;

		public enum Primitive
		{
			TRIANGLES = 0,
			LINES = 1,
			POINTS = 2,
			TRIANGLE_STRIP = 3,
			LINE_STRIP = 4
		};

		private Primitive primitiveType;

		private int[] indices;

		public string ID
		{
			get
			{
				return partID;
			}
		}

		public Primitive MeshType
		{
			get
			{
				return primitiveType;
			}
		}

		public int[] Indices
		{
			get
			{
				return indices;
			}
		}

		public AlbetiaG3DJMeshPart()
		{
			this.primitiveType = Primitive.TRIANGLES;
		}

		public void Parse(AlbetiaJSONValue json)
		{
            // A missing id becomes the string "NULL". The type text must equal an enum name
            // exactly, such as "TRIANGLE_STRIP"; any other value leaves the TRIANGLES set by the
            // constructor.
            partID = json.GetNode("id").GetString("NULL");
            string sPrim = json.GetNode("type").GetString();

            if (sPrim == Primitive.TRIANGLES.ToString())
            {
                primitiveType = Primitive.TRIANGLES;
            }
            else if (sPrim == Primitive.LINES.ToString())
			{
				primitiveType = Primitive.LINES;
            }
            else if (sPrim == Primitive.POINTS.ToString())
			{
				primitiveType = Primitive.POINTS;
			}
            else if (sPrim == Primitive.TRIANGLE_STRIP.ToString())
			{
				primitiveType = Primitive.TRIANGLE_STRIP;
            }
            else if (sPrim == Primitive.LINE_STRIP.ToString())
            {
                primitiveType = Primitive.LINE_STRIP;
            }

            // Passing by ref lets FillIntArray assign the field itself; GenerateMeshByID later
            // reads these indices three at a time.
            json.GetNode("indices").FillIntArray(ref indices);
		}

    }
}
