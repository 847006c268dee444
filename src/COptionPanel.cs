/*
 * Edits the volumes in the shared user data in place. Start snapshots them and moves the sliders
 * there. Update copies any slider that differs back into the user data and has the audio manager
 * apply it. Save persists the user data, and Rollback writes the snapshot back to both sides.
 */
using UnityEngine;
using TalsaVan;

/// <summary>
/// Volume dialog. The sliders apply live; Save keeps the values, Rollback restores the ones the
/// dialog opened with.
/// </summary>
public class COptionPanel : CDialog
{
	public UISlider MusicSlider;
	public UISlider SoundSlider;

	/// <summary>
	/// Taken only in Start. Save does not refresh it, so Rollback always returns to the values the
	/// dialog opened with, even after a Save.
	/// </summary>
	private float _music;
	private float _sound;

	protected override void Start()
	{
		base.Start();

		CUserData user = CMonoSingleton<CPlayerSetting>.Instance.UserData;
		_music = user.MusicVolume;
		_sound = user.SoundVolume;
		MusicSlider.value = _music;
		SoundSlider.value = _sound;
	}

	void Update()
	{
		CUserData user = CMonoSingleton<CPlayerSetting>.Instance.UserData;
		// Comparing with the stored value means the audio manager is called only on frames where a
		// slider actually moved.
		if (user.MusicVolume != MusicSlider.value) {
			user.MusicVolume = MusicSlider.value;
			CSingleton<CAudioMgr>.Instance.ApplyMusicVolume();
		}
		if (user.SoundVolume != SoundSlider.value) {
			user.SoundVolume = SoundSlider.value;
			CSingleton<CAudioMgr>.Instance.ApplySoundVolume();
		}
	}

	public void SetLabelKey(string cancelKey, string okKey)
	{
		gameObject.SetChildLabel("CancelButton/Label", Localization.Get(cancelKey));
		gameObject.SetChildLabel("OkButton/Label", Localization.Get(okKey));
	}

	public void Save()
	{
		CMonoSingleton<CPlayerSetting>.Instance.Save();
	}

	public void Rollback()
	{
		CUserData user = CMonoSingleton<CPlayerSetting>.Instance.UserData;
		// The slider and the user data get the same value, so the next Update finds no difference;
		// the explicit apply calls below are what reach the audio.
		user.MusicVolume = MusicSlider.value = _music;
		user.SoundVolume = SoundSlider.value = _sound;
		CSingleton<CAudioMgr>.Instance.ApplyMusicVolume();
		CSingleton<CAudioMgr>.Instance.ApplySoundVolume();
	}
}
