// Stand-in for Vuforia's CameraDevice and VuforiaRenderer (a plain stand-in; the camera shows a plain dark-grey frame while started;
// a change of the torch or the focus mode prints a line).
using System;
using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// The device camera. It starts initialised and started, as the AR camera component starts it
	/// on launch; Stop, Deinit, Init and Start move it through those states.
	/// </summary>
	public class CameraDevice
	{
		public enum CameraDirection
		{
			CAMERA_DEFAULT = 0,
		}

		public enum FocusMode
		{
			FOCUS_MODE_NORMAL = 0,
			FOCUS_MODE_CONTINUOUSAUTO = 2,
		}

		private static CameraDevice instance;

		public static CameraDevice Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CameraDevice();
				}
				return instance;
			}
		}

		public bool IsInitialized { get; private set; }
		public bool IsStarted { get; private set; }
		public bool FlashTorchOn { get; private set; }
		public FocusMode CurrentFocusMode { get; private set; }

		private CameraDevice()
		{
			IsInitialized = true;
			IsStarted = true;
			CurrentFocusMode = FocusMode.FOCUS_MODE_NORMAL;
		}

		public bool Init(CameraDirection direction)
		{
			if (IsInitialized)
			{
				return false;
			}

			IsInitialized = true;
			return true;
		}

		public bool Deinit()
		{
			if (!IsInitialized)
			{
				return false;
			}

			IsStarted = false;
			IsInitialized = false;
			return true;
		}

		public bool Start()
		{
			if (!IsInitialized)
			{
				return false;
			}

			IsStarted = true;
			return true;
		}

		public bool Stop()
		{
			bool wasStarted = IsStarted;
			IsStarted = false;
			SetTorch(false);
			return wasStarted;
		}

		public bool SetFlashTorchMode(bool on)
		{
			SetTorch(on && IsStarted);
			return FlashTorchOn == on;
		}

		public bool SetFocusMode(FocusMode mode)
		{
			if (CurrentFocusMode != mode)
			{
				Console.WriteLine("Focus: " + mode);
			}

			CurrentFocusMode = mode;
			return true;
		}

		private void SetTorch(bool on)
		{
			if (FlashTorchOn != on)
			{
				Console.WriteLine("Torch: " + (on ? "on" : "off"));
			}

			FlashTorchOn = on;
		}

		internal static void Reset()
		{
			instance = null;
		}
	}

	/// <summary>
	/// The renderer of the camera feed. VideoBackgroundTexture is a 4x4 dark-grey frame (RGB 64,64,64)
	/// while the camera is started and null otherwise, so a sampled pixel never reads as the
	/// white frame of a broken camera.
	/// </summary>
	public class VuforiaRenderer
	{
		// A 4x4 RGB PNG, every pixel (64, 64, 64).
		private static readonly byte[] FramePng =
		{
			0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
			0x00, 0x00, 0x00, 0x04, 0x00, 0x00, 0x00, 0x04, 0x08, 0x02, 0x00, 0x00, 0x00, 0x26, 0x93, 0x09,
			0x29, 0x00, 0x00, 0x00, 0x0E, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x70, 0x40, 0x02, 0x0C,
			0xC4, 0x71, 0x00, 0x38, 0x43, 0x0C, 0x01, 0xE7, 0x71, 0xF5, 0x21, 0x00, 0x00, 0x00, 0x00, 0x49,
			0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82
		};

		private static VuforiaRenderer instance;
		private Texture2D frame;

		public static VuforiaRenderer Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new VuforiaRenderer();
				}
				return instance;
			}
		}

		public Texture2D VideoBackgroundTexture
		{
			get
			{
				if (!CameraDevice.Instance.IsStarted)
				{
					return null;
				}

				if (frame == null)
				{
					frame = new Texture2D(4, 4);
					frame.LoadImage(FramePng);
				}
				return frame;
			}
		}

		internal static void Reset()
		{
			instance = null;
		}
	}
}
