/*
 * Backs the options panel. On Awake it reads the stored language, gameplay switches and volumes
 * through Gatekeeper and pushes them into the widgets, the PlayerController statics and the
 * AudioMixer. Each onChange handler is a UI callback that saves the new value through Gatekeeper
 * and applies it at once. open and close switch the CanvasGroup and the isOpen flag, and two more
 * buttons forward to the quick-guide and manual-stats panels.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	public class UIOptionPanelController : MonoBehaviour
	{
		private bool _isOpen = false;
		public bool isOpen	{
			get{
				return _isOpen;
			}
		}

		public Dropdown languageDropDown;
		public Toggle notificationToggle;
		public Toggle autoHealToggle;
		public Toggle autoAttackToggle;
		public Toggle deleteChestToggle;
		public Slider masterVolumeSlider;
		public Slider bgmVolumeSlider;
		public Slider seVolumeSlider;
		public AudioMixer audioMixer;

		private static UIOptionPanelController _instance;
		public static UIOptionPanelController instance{
			get{
				return _instance;
			}
		}

		private void Awake() {
			_instance = this;
			init ();
		}

		private void init()
		{
			initLanguageSelect ();
			initPlayerSettings ();
			initMixerSettings ();
		}

		public void open()
		{
			doOpen ();
		}

		public void close()
		{
			doClose ();
		}

		private void doOpen()
		{
			_isOpen = true;
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, true);
		}

		private void doClose()
		{
			var cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, false);
			_isOpen = false;
		}

		/// <summary>
		/// Indices here must stay in step with onChangeLanguageSelect; a stored language with no
		/// case, English among them, shows as index 0.
		/// </summary>
		private void initLanguageSelect()
		{
			var language = Gatekeeper.loadLanguage();
			switch(language)
			{
				case SystemLanguage.Japanese: 				
					languageDropDown.value = 1;
					break;
				case SystemLanguage.ChineseSimplified:
					languageDropDown.value = 2;
					break;
				case SystemLanguage.ChineseTraditional:
					languageDropDown.value = 3;
					break;
				case SystemLanguage.French:
					languageDropDown.value = 4;
					break;
				case SystemLanguage.Polish:
					languageDropDown.value = 5;
					break;
				case SystemLanguage.Portuguese:
					languageDropDown.value = 6;
					break;
				case SystemLanguage.Russian:
					languageDropDown.value = 7;
					break;
				case SystemLanguage.Spanish:
					languageDropDown.value = 8;
					break;
				case SystemLanguage.German:
					languageDropDown.value = 9;
					break;
				default: 				
					languageDropDown.value = 0;
					break;
			}
		}

		private void initPlayerSettings()
		{
			// The statics are loaded first and the toggles copied from them, so the UI and
			// PlayerController start with the same values; the notification setting goes only to
			// its toggle.
			PlayerController.isAutoHeal = Gatekeeper.loadPlayerAutoHeal();
			PlayerController.isAutoTarget = Gatekeeper.loadPlayerAutoTarget();
			PlayerController.isEnableDeleteChest = Gatekeeper.loadDeleteChest();
			notificationToggle.isOn = Gatekeeper.loadNotification ();
			deleteChestToggle.isOn = PlayerController.isEnableDeleteChest;
			autoHealToggle.isOn = PlayerController.isAutoHeal;
			autoAttackToggle.isOn = PlayerController.isAutoTarget;
		}

		private void initMixerSettings()
		{
			var masterVolume 	= Gatekeeper.loadMasterVolume();
			var bgmVolume 		= Gatekeeper.loadBGMVolume();
			var seVolume 		= Gatekeeper.loadSEVolume();
			// Routed through setMixerVolumes so the sliders, the stored values and the mixer all
			// get the loaded levels.
			setMixerVolumes(masterVolume, bgmVolume, seVolume);
		}

		/// <summary>
		/// Reverse of the initLanguageSelect mapping; index 0 and any unmatched index become
		/// English, which is both applied to Universe.Language and saved.
		/// </summary>
		public void onChangeLanguageSelect(Dropdown change){
			SystemLanguage sys;
			switch(change.value)
			{
			case 1: sys = SystemLanguage.Japanese; break;
			case 2:	sys = SystemLanguage.ChineseSimplified; break;
			case 3: sys = SystemLanguage.ChineseTraditional; break;
			case 4: sys = SystemLanguage.French; break;
			case 5: sys = SystemLanguage.Polish; break;
			case 6: sys = SystemLanguage.Portuguese; break;
			case 7: sys = SystemLanguage.Russian; break;
			case 8: sys = SystemLanguage.Spanish; break;
			case 9: sys = SystemLanguage.German; break;
			default:sys = SystemLanguage.English; break;
			}
			Universe.Language = sys;
			Gatekeeper.saveLanguage (sys);
		}

		public void onChangeNotification(Toggle change)
		{
			Gatekeeper.saveNotification(change.isOn);
			// Turning notifications off initializes the notification manager and cancels all
			// pending ones; turning them on only saves the flag.
			if (change.isOn == false) {
				LocalNotificationManager.init ();
				LocalNotificationManager.CancelAll ();
			}
		}

		public void onChangeDeleteChest(Toggle change)
		{
			Gatekeeper.saveDeleteChest(change.isOn);
			PlayerController.isEnableDeleteChest = change.isOn;
		}

		public void onChangeAutoHeal(Toggle change)
		{
			Gatekeeper.savePlayerAutoHeal(change.isOn);
			PlayerController.isAutoHeal = change.isOn;
		}

		public void onChangeAutoTarget(Toggle change)
		{
			Gatekeeper.savePlayerAutoTarget(change.isOn);
			PlayerController.isAutoTarget = change.isOn;
		}

		public void onChangeMasterVolume(Slider change)
		{
			// With no mixer assigned the change is neither saved nor applied. The parameter name
			// must match one exposed on the mixer.
			if(audioMixer != null){
				Gatekeeper.saveMasterVolume(change.value);
				audioMixer.SetFloat ("MasterVolume", change.value);
			}
		}

		public void onChangeBGMVolume(Slider change)
		{
			if(audioMixer != null){
				Gatekeeper.saveBGMVolume(change.value);
				audioMixer.SetFloat ("BGMVolume", change.value);
			}
		}

		public void onChangeSEVolume(Slider change)
		{
			if(audioMixer != null){
				Gatekeeper.saveSEVolume(change.value);
				audioMixer.SetFloat ("SEVolume", change.value);
			}
		}

		public void onResetVolumes()
		{
			// The default levels take the same path as loaded values, so they are saved too.
			setMixerVolumes(0, -10, 0);
		}

		/// <summary>
		/// Each slider is set and then its handler is called directly, so the value is saved and
		/// sent to the mixer even when setting the slider raises no change event.
		/// </summary>
		private void setMixerVolumes(float masterVolume, float bgmVolume, float seVolume)
		{
			masterVolumeSlider.value = masterVolume;
			onChangeMasterVolume (masterVolumeSlider);

			bgmVolumeSlider.value = bgmVolume;
			onChangeBGMVolume (bgmVolumeSlider);

			seVolumeSlider.value = seVolume;
			onChangeSEVolume (seVolumeSlider);
		}

		/// <summary>
		/// The null checks let the option panel work in scenes that have no quick-guide or
		/// manual-stats panel.
		/// </summary>
		public void doOpenQuickGuide()
		{
			if(UIQuickGuidePanelController.instance != null)
			{
				UIQuickGuidePanelController.instance.doOpen ();
			}
		}

		public void doOpenManualStats()
		{
			if(UIManualStats.instance != null)
			{
				UIManualStats.instance.doOpen ();
			}
		}
	}
}
