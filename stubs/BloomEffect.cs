// Stand-in for the camera's bloom and noise image effect (a renderer, not rebuilt here): it keeps the settings it
// is given, so a host or test can read them.
public class BloomEffect
{
	public float brightness;
	public bool noise;
	public float craziness_tilt;
	public float craziness_roll;

	public void AdjustBloom(float brightness_overload)
	{
		brightness = brightness_overload;
	}

	public void EnableNoise(bool enable)
	{
		noise = enable;
	}

	public void SetCameraCraziness(float tilt, float roll)
	{
		craziness_tilt = tilt;
		craziness_roll = roll;
	}
}
