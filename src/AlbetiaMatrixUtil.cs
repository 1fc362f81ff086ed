using UnityEngine;

namespace Albetia
{
    internal static class AlbetiaMatrixUtil
    {
        /// <summary>
        /// Extracts the Translation column vector from Matrix4x4
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static Vector3 ExtractTranslationFromMatrix(ref Matrix4x4 matrix)
        {
            // Translation is always stored on Dx, Dy, Dz
            Vector3 translate;
            // Unity stores the translation in the fourth column. For example, a TRS matrix with
            // position (1,2,3) has m03=1, m13=2 and m23=3.
            translate.x = matrix.m03;
            translate.y = matrix.m13;
            translate.z = matrix.m23;
            return translate;
        }

        /// <summary>
        /// Extracts the Rotation Quaternion from Matrix4x4
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static Quaternion ExtractRotationFromMatrix(ref Matrix4x4 matrix)
        {
            // Matrix has 3 column vectors (x, y and z) which determines the Rotation
            Vector3 forward;
            forward.x = matrix.m02;
            forward.y = matrix.m12;
            forward.z = matrix.m22;

            Vector3 upwards;
            upwards.x = matrix.m01;
            upwards.y = matrix.m11;
            upwards.z = matrix.m21;

            // The z and y columns are the local forward and up axes. Any scale is divided out by
            // LookRotation, but a negative scale or a shear gives an incorrect rotation.
            return Quaternion.LookRotation(forward, upwards);
        }

        /// <summary>
        /// Extracts the Scale from Matrix4x4
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static Vector3 ExtractScaleFromMatrix(ref Matrix4x4 matrix)
        {
            // Scale is hidden in Matrix4x4 as
            // the magnitude (length) of the x, y and z column vectors
            Vector3 scale;

            // Each column's length is the scale on that axis. For example, a column (0,2,0,0)
            // gives 2. A negative scale comes back positive.
            scale.x = new Vector4(matrix.m00, matrix.m10, matrix.m20, matrix.m30).magnitude;
            scale.y = new Vector4(matrix.m01, matrix.m11, matrix.m21, matrix.m31).magnitude;
            scale.z = new Vector4(matrix.m02, matrix.m12, matrix.m22, matrix.m32).magnitude;
            return scale;
        }
    }
}
