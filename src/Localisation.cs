using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Localisation : MonoBehaviour
{
	public TextAsset stringTable;
	public FontGroup[] fontGroups;
	public List<Language> reversedLanguages;
	public Text[] languageTexts;

	public static Dictionary<string, List<string>> strings { get; private set; }
	public static List<string> EnglishStrings { get; private set; }
	public static List<string> LanguageNames { get; private set; }

	public static bool LanguageDetected
	{
		get {return PlayerPrefs.GetInt("LanguageDetected", 0) == 1;}
		set {PlayerPrefs.SetInt("LanguageDetected", value ? 1 : 0);}
	}

	public static Language CurrentLanguage
	{
		get {return (Language)PlayerPrefs.GetInt("CurrentLanguage", 0);}
		set {PlayerPrefs.SetInt("CurrentLanguage", (int)value);}
	}

	public static int NumLanguages
	{
		get { return System.Enum.GetNames(typeof(Language)).Length; }
	}

	public static bool CurrentReverseStrings { get; private set; }

	private static Localisation _inst;
	public static Localisation Inst
	{
		get
		{
			if(_inst)
				return _inst;

			_inst = FindObjectOfType<Localisation>();
			return _inst;
		}
	}

	void Awake ()
	{
		ReloadDictionary();
		SetLanguage(CurrentLanguage);
	}

	private void Start()
    {
		if(!LanguageDetected)
        {
			Inst.SetLanguage(Language.English);
			switch (Application.systemLanguage)
            {
				case SystemLanguage.French:
					Inst.SetLanguage(Language.French);
					break;
				case SystemLanguage.Italian:
					Inst.SetLanguage(Language.Italian);
					break;
				case SystemLanguage.German:
					Inst.SetLanguage(Language.German);
					break;
				case SystemLanguage.Spanish:
					Inst.SetLanguage(Language.Spanish);
					break;
				case SystemLanguage.Russian:
					Inst.SetLanguage(Language.Russia);
					break;
				case SystemLanguage.Japanese:
					Inst.SetLanguage(Language.Japanese);
					break;
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					Inst.SetLanguage(Language.Chinese);
					break;
				case SystemLanguage.ChineseTraditional:
					Inst.SetLanguage(Language.Chinese_Traditional);
					break;
				case SystemLanguage.Korean:
					Inst.SetLanguage(Language.Korean);
					break;
				case SystemLanguage.Thai:
					Inst.SetLanguage(Language.Thai);
					break;
				case SystemLanguage.Arabic:
					Inst.SetLanguage(Language.Arabic);
					break;
			};
			UpdateLanguage();
			LanguageDetected = true;
        }
    }

    public void ReloadDictionary()
	{
		strings = ReadStringTable(stringTable);
	}
	
	public void SetLanguage(Language language)
	{
		CurrentLanguage = language;
		CurrentReverseStrings = reversedLanguages.Contains(language);
		
		//update text for language select options
		EdUtils.ForEach(languageTexts, (Text t) =>
		{
			t.text = LanguageNames[(int)CurrentLanguage];
			t.font = GetLocalisedFont(t.font);
		});

		UpdateLanguage();
	}
	
	public void SetLanguage(string language)
	{
		SetLanguage((Language)System.Enum.Parse(typeof(Language), language, true));
	}
	
	public void CycleLanguage()
	{
		SetLanguage((Language)(((int)CurrentLanguage + 1) % NumLanguages));
	}

	public FontGroup GetFontGroup(Font currentFont)
	{
		for(int groupIndex = 0; groupIndex < fontGroups.Length; groupIndex++)
		{
			for(int languageIndex = 0; languageIndex < fontGroups[groupIndex].languageSettings.Count; languageIndex++)
			{
				if(fontGroups[groupIndex].languageSettings[languageIndex].font != currentFont)
					continue;
				return fontGroups[groupIndex];
			}
		}

		return null;
	}
	
	//set the string of the localisation string finder object based on language
	public void LocaliseLabel(LocalisationStringFinder label)
	{
		if(strings == null)
		{
			//add the string table back to memory
			strings = ReadStringTable(stringTable);
		}
		
		FontGroup currentFontGroup = GetFontGroup(label.Text.font);
		if(currentFontGroup != null)
        {
			for (int f = 0; f < currentFontGroup.languageSettings.Count; f++)
			{
				if (!currentFontGroup.languageSettings[f].languages.Contains(CurrentLanguage))
					continue;
                label.Text.font = currentFontGroup.languageSettings[f].font;
				label.Text.text = GetLocalisedString(label.EnglishVersion);
				return;
			}
		}
		label.Text.text = GetLocalisedString(label.EnglishVersion);
	}

	//get the font of the given font's group for the current language
	public Font GetLocalisedFont(Font font)
	{
		if (strings == null)
		{
			//add the string table back to memory
			strings = ReadStringTable(stringTable);
		}

		FontGroup currentFontGroup = GetFontGroup(font);
		if (currentFontGroup != null)
		{
			for (int f = 0; f < currentFontGroup.languageSettings.Count; f++)
			{
				if (!currentFontGroup.languageSettings[f].languages.Contains(CurrentLanguage))
					continue;
				return currentFontGroup.languageSettings[f].font;
			}
		}
		return font;
	}

	public Font GetLocalisedFont(Text text)
	{
		return GetLocalisedFont(text.font);
	}

	public Font GetLocalisedFont(LocalisationStringFinder label)
    {
		return GetLocalisedFont(label.Text);
    }

	//get a string from the loalised table based on its english version
	public string GetLocalisedString(string englishVersion)
	{
		if(strings == null)
		{
			//add the string table back to memory
			strings = ReadStringTable(stringTable);
		}

		if(CurrentLanguage == 0)
		{
			return englishVersion;
		}

		try
		{
			return CurrentReverseStrings ? ReverseString(strings[englishVersion.ToUpper()][(int)CurrentLanguage]) : strings[englishVersion.ToUpper()][(int)CurrentLanguage];
		}
		catch
		{
			//used as a debug and to find strings in code that are not localised
			Debug.Log("\"" + englishVersion + "\" not found in localisation table!");
			
			return englishVersion;
		}
	}

    public bool CheckLocalisedString(string s)
    {
		if (strings == null)
		{
			//add the string table back to memory
			strings = ReadStringTable(stringTable);
		}

		return strings.ContainsKey(s.ToUpper());
	}
	
	//gets string table so it can be read (static so can be called on app awake)
	public static Dictionary<string, List<string>> ReadStringTable(TextAsset table)
	{
		Dictionary<string, List<string>> localisedStrings = new Dictionary<string, List<string>>();

		//check all columns exist
		int numColumns = System.Enum.GetValues(typeof(Language)).Length;

		//grab lines from string table
		List<string> stringList = new List<string>(table.text.Split('\n'));
		
		//check language order and number of languages matches the code
		string[] languages = stringList[0].TrimEnd(new char[]{'\r'}).Split('\t');

		//make sure the language table has the right amount of languages
		if(languages.Length != numColumns)
        {
			Debug.Log("Language table invalid: check number of languages in table and enum");
			return null;
		}
		
		//make sure the languages in the table have the enum's order and spelling
		for (int i = 0; i < numColumns; i++)
        {
			if (languages[i].ToLower().CompareTo(((Language)i).ToString().ToLower()) != 0)
			{
				Debug.Log("Language table invalid: check order and spelling of languages in table and enum");
				return null;
			}
        }
		
		//remove the language line as it is not a localised string
		stringList.RemoveAt(0);

		//language names are read from the next line
		languages = stringList[0].TrimEnd(new char[]{'\r'}).Split('\t');
		LanguageNames = new List<string>();
		for(int i = 0; i < numColumns; i++)
		{
			LanguageNames.Add(languages[i]);
		}

		for(int i=0; i < stringList.Count; i++)
		{
			//split each line by tab
			string[] strings = stringList[i].TrimEnd(new char[]{'\r'}).Split('\t');

			if(strings.Length < System.Enum.GetValues(typeof(Language)).Length)
			{
				if(strings.Length > 0)
					Debug.Log("not enough entries for string: " + strings[0]);
				break;
			}
			
			List<string> localisedString = new List<string>();
			for(int j = 0; j < strings.Length; j++)
			{
				localisedString.Add(strings[j]);
			}

			try
			{
				//use uppercase because editors expect uppercase names
				localisedStrings.Add(strings[0].ToUpper(), localisedString);
			}
            catch
            {
				//turns out that excel saves duplicate strings and doesn't clear them, so if there is a duplicate don't save the string
            }
		}

		//collect garbage
		System.GC.Collect();
		
		return localisedStrings;
	}
	
	public delegate void UpdateLabel();

	public static event UpdateLabel LanguageUpdated;
	public static void UpdateLanguage()
	{
		if(LanguageUpdated != null)
		LanguageUpdated();
	}
	
	public static string ReverseString(string s)
	{
		char[] arr = s.ToCharArray();
		System.Array.Reverse(arr);
		return new string(arr);
	}
}
