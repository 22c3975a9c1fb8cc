using UnityEngine;

public class SoundManager : CustomUnitySingletonPersistent<SoundManager> {

	public bool soundEnabled = true;
	public AudioSource music;

	public void restartMusic()
	{
		if (soundEnabled)
		{
			music.Play();
		}
	}
}
