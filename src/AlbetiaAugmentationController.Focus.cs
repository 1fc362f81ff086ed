using Vuforia;

namespace Albetia
{
	public partial class AlbetiaAugmentationController
	{
		/// <summary>
		/// Applies cameraFocusMode to the AR camera again (a tap or a camera restart can leave the
		/// device in another mode).
		/// </summary>
		public void ResetFocusMode()
		{
			CameraDevice.Instance.SetFocusMode(cameraFocusMode);
		}
	}
}
