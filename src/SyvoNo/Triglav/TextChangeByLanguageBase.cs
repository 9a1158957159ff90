/*
 * Stores one text per language for a component and picks the one for a given SystemLanguage,
 * falling back to English when that language's text is empty or the language has no slot. It also
 * maps a language to an application title. UITextChangeByLanguage calls textSelect and uses
 * oldLang to remember the last language applied.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	public class TextChangeByLanguageBase : MonoBehaviour {
		private const string notificationTitle_jp = "TRIGLAV トリグラフ";
		private const string notificationTitle_en = "Triglav";
		private const string notificationTitle_ru = "Триглав (Triglav)";
		private const string notificationTitle_cn = "TRIGLAV魔塔";

		/// <summary>
		/// Multiline gives each text a multi-line box in the Inspector, and each header names the
		/// language in Japanese.
		/// </summary>
		[Multiline]
		[Header("日本語")]
		public string jp = string.Empty;
		[Multiline]
		[Header("英語")]
		public string en = string.Empty;
		[Multiline]
		[Header("スペイン語")]
		public string sp = string.Empty;
		[Multiline]
		[Header("ロシア語")]
		public string ru = string.Empty;
		[Multiline]
		[Header("フランス語")]
		public string fr = string.Empty;
		[Multiline]
		[Header("ポーランド語")]
		public string pl = string.Empty;
		[Multiline]
		[Header("ポルトガル語")]
		public string pt = string.Empty;
		[Multiline]
		[Header("ドイツ語")]
		public string de = string.Empty;
		[Multiline]
		[Header("中国語(簡体)")]
		public string cn_sm = string.Empty;//中国語(簡体)
		[Multiline]
		[Header("中国語(繁体)")]
		public string cn_td = string.Empty;//中国語(繁体)
		[Multiline]
		[Header("イタリア語")]
		public string it = string.Empty;
		
		/// <summary>
		/// Starts at English; subclasses compare it with the current language so they update only
		/// on a change.
		/// </summary>
		protected SystemLanguage oldLang = SystemLanguage.English;

		/// <summary>
		/// Example: for French with fr empty, the French case returns en; for Korean, which has no
		/// case, the inner default returns en. en itself has no fallback and may be empty.
		/// </summary>
		protected string textSelect(SystemLanguage lang) {
			string newText = string.Empty;
			switch(lang) {
				case SystemLanguage.Portuguese:
					newText = pt; 
					if(string.IsNullOrEmpty(newText)) { newText = en; }
				break; 
				
				case SystemLanguage.Italian:
					newText = it; 
					if(string.IsNullOrEmpty(newText)) { newText = en; }
				break; 
				
				case SystemLanguage.French:
					newText = fr; 
					if(string.IsNullOrEmpty(newText)) { newText = en; }
				break; 
				
				case SystemLanguage.German:
					newText = de; 
					if(string.IsNullOrEmpty(newText)) { newText = en; }
				break; 
				
				case SystemLanguage.ChineseSimplified:
					newText = cn_sm; 
					if(string.IsNullOrEmpty(newText)) { newText = en; }
				break; 
				
				case SystemLanguage.ChineseTraditional:
					newText = cn_td; 
					if(string.IsNullOrEmpty(newText)) { newText = en; }
				break; 
				
				case SystemLanguage.Japanese:
					newText = jp; 
					if(string.IsNullOrEmpty(newText)) { newText = en; }
				break; 
				
				// Spanish, Russian and Polish are handled in a nested switch under default, with
				// the same fallback to en as the top-level cases.
				default: 
					switch(lang) {
						case SystemLanguage.Spanish:
							newText = sp; 
							if(string.IsNullOrEmpty(newText)) { newText = en; }
						break; 
						case SystemLanguage.Russian:
							newText = ru;
							if(string.IsNullOrEmpty(newText)) { newText = en; }
						break;
						case SystemLanguage.Polish:
							newText = pl;
							if(string.IsNullOrEmpty(newText)) { newText = en; }
						break;
						case SystemLanguage.English:
						default:
							newText = en; 
						break; 
					}
				break;
			}
			
			return newText;
		}

        /// <summary>
        /// Both Chinese variants share one title, and every language other than Japanese, Chinese
        /// and Russian gets the English title.
        /// </summary>
        public static string getApplicationTitle(SystemLanguage lang) {
            string s = string.Empty;
            switch (lang) {
                case SystemLanguage.Japanese:
                    s = notificationTitle_jp;
                    break;

                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    s = notificationTitle_cn;
                    break;
				case SystemLanguage.Russian:
                    s = notificationTitle_ru;
                    break;
                default:
                    s = notificationTitle_en;
                    break;
            }

            return s;
        }
	}
}
