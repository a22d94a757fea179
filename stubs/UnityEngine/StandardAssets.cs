// Stand-ins for the Unity Standard Assets the game uses: the (locally edited) FPSCounter, which
// exposes the frames per second it measures over half-second periods, and the
// ScreenSpaceAmbientOcclusion image effect (nothing is drawn: only its enabled flag matters).
namespace UnityStandardAssets.Utility
{
	using UnityEngine;

	public class FPSCounter : MonoBehaviour
	{
		const float fpsMeasurePeriod = 0.5f;
		int fpsAccumulator_;
		float fpsNextPeriod_;

		public int FPS { get; private set; }

		void Start()
		{
			fpsNextPeriod_ = Time.unscaledTime + fpsMeasurePeriod;
		}

		void Update()
		{
			fpsAccumulator_++;
			if (Time.unscaledTime > fpsNextPeriod_)
			{
				FPS = (int)(fpsAccumulator_ / fpsMeasurePeriod);
				fpsAccumulator_ = 0;
				fpsNextPeriod_ += fpsMeasurePeriod;
			}
		}
	}
}

namespace UnityStandardAssets.ImageEffects
{
	using UnityEngine;

	public class ScreenSpaceAmbientOcclusion : MonoBehaviour
	{
	}
}
