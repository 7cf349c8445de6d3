// The content download's part of "LoadingScene": the "Canvas" with GetAssetBundles, the language prompt
// and the loading screen; the init menu prefabs (one per language) that every scene's GameManager holds; the 18 blank
// placeholder packs on the local content server, with their sizes per platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Example.Scenes;

namespace Example
{
	public static partial class Scenes
	{
		static partial void LoadingSceneContent(GameManager gm) { LoadingContent.Build(gm); }
	}

	public static class LoadingContent
	{
		/// <summary>The packs in the order GetAssetBundles.MoveNext asks for them.</summary>
		public static readonly string[] Packs = { "AssetBundles", "characters", "interface", "leveldata", "levels", "miscprops",
			"obstacles", "particles", "pickups", "rocks", "sharedassets", "skies", "smallplants", "sounds", "structures", "terrains", "trees", "water" };
		static readonly int[] PackKB = { 2, 180, 120, 24, 260, 90, 150, 60, 40, 130, 220, 70, 100, 280, 200, 300, 160, 80 };
		static readonly string[][] Words =
		{
			new[] { "Choose your language", "Continue", "Loading..." },
			new[] { "Veldu tungumál", "Áfram", "Hleð..." },
		};
		static readonly string[][] Tips =
		{
			new[] { "Swipe left or right to change lanes", "Swipe up to jump over logs", "Swipe down to slide under branches", "Spend berries on upgrades in the store", "Runes help when the Grimmer gets close" },
			new[] { "Strjúktu til hliðar til að skipta um braut", "Strjúktu upp til að hoppa yfir trjáboli", "Strjúktu niður til að renna undir greinar", "Eyddu berjum í uppfærslur í búðinni", "Rúnir hjálpa þegar Grimmer nálgast" },
		};

		/// <summary>A pack's size in bytes on a platform's folder of the content server.</summary>
		public static int PackSize(string platform, int pack)
		{
			int percent = platform == "iOS" ? 110 : platform == "PC" ? 150 : platform == "Mac" ? 140 : 100;
			return PackKB[pack] * 1024 * percent / 100 + 317;
		}

		public static void Build(GameManager gm)
		{
			Transform canvas = new GameObject("Canvas").transform;
			canvas.gameObject.AddComponent<Canvas>();
			GetAssetBundles gab = canvas.gameObject.AddComponent<GetAssetBundles>();
			ContentServer(gab.PlatformDisambiguate(), gm.Version);
			canvas.gameObject.AddComponent<stickerAnim>();
			gab.androidSizes = Sizes("Android");
			gab.iosSizes = Sizes("iOS");
			gab.pcSizes = Sizes("PC");
			gab.macSizes = Sizes("Mac");

			Child(canvas, "Background", typeof(Image));
			Transform loading = Panel(canvas, "LoadingScreen", true);
			Transform loadingText = Child(Child(loading, "LoadingAnimation", typeof(Animator)).transform, "Text").transform;
			for (int l = 0; l < Languages; l++)
				Label(loadingText, LanguageNames[l], Words[l][2]).SetActive(l == 0);

			// The prompt's words are drawn in its sprites, one title and one continue button per language.
			Transform prompt = Panel(canvas, "LanguagePrompt", false);
			Transform choices = Child(prompt, "Languages").transform;
			Transform title = Child(prompt, "Title").transform;
			Transform next = Child(prompt, "ContinueButton").transform;
			gab.languagePromptTitleSprites = Words.Select(w => Sprite(w[0])).ToArray();
			gab.languagePromptContinueSprites = Words.Select(w => Sprite(w[1])).ToArray();
			for (int l = 0; l < Languages; l++)
			{
				int language = l;
				Art(choices, LanguageNames[l], Sprite("Flag " + LanguageNames[l])).AddComponent<Button>().onClick.AddListener(() => gab.OnSelectLanguage(language));
				Art(title, LanguageNames[l], gab.languagePromptTitleSprites[l]).SetActive(l == 0);
				GameObject go = Art(next, LanguageNames[l], gab.languagePromptContinueSprites[l]);
				go.AddComponent<Button>().onClick.AddListener(gab.OnConfirmLanguage);
				go.SetActive(l == 0);
			}
			Child(canvas, "BuildType", typeof(Text)).GetComponent<Text>().enabled = false;

			new GameObject("ScreenWatch").AddComponent<LoadingScreenWatch>();
		}

		/// <summary>The content server's folder beside the device's data folder, with the placeholder packs of the device's platform.</summary>
		static void ContentServer(string platform, string version)
		{
			if (platform == null)
				return;
			string folder = Path.Combine(UnityWebRequest.LocalServerRoot, "game", platform, version);
			Directory.CreateDirectory(folder);
			for (int i = 0; i < Packs.Length; i++)
			{
				var file = new FileInfo(Path.Combine(folder, Packs[i]));
				if (!file.Exists || file.Length != PackSize(platform, i))
					File.WriteAllBytes(file.FullName, new byte[PackSize(platform, i)]);
			}
		}

		static List<int> Sizes(string platform) { return Enumerable.Range(0, Packs.Length).Select(i => PackSize(platform, i)).ToList(); }

		/// <summary>A panel that fades with its Animator and CanvasGroup, shown or hidden at first.</summary>
		static Transform Panel(Transform parent, string name, bool shown)
		{
			GameObject go = Child(parent, name, typeof(Animator), typeof(CanvasGroup));
			CanvasGroup group = go.GetComponent<CanvasGroup>();
			group.alpha = shown ? 1f : 0f;
			group.interactable = group.blocksRaycasts = shown;
			return go.transform;
		}

		static GameObject Label(Transform parent, string name, string text)
		{
			GameObject go = Child(parent, name, typeof(Text));
			go.GetComponent<Text>().text = text;
			return go;
		}

		/// <summary>Art with its words drawn in the placeholder sprite.</summary>
		static GameObject Art(Transform parent, string name, Sprite sprite)
		{
			GameObject go = Child(parent, name, typeof(Image));
			go.GetComponent<Image>().sprite = sprite;
			return go;
		}

		/// <summary>The download's menu for a language: stickers 1 to 12 after the background, texts, bars and prompts.</summary>
		public static GameObject InitMenu(int language)
		{
			GameObject menu = Engine.Prefab("InitMenu " + LanguageNames[language]);
			Transform m = menu.transform;
			Child(m, "Background", typeof(Image));
			for (int i = 1; i <= 12; i++)
				Child(Child(m, "Sticker" + i, typeof(Animator)).transform, "Image", typeof(Image)).GetComponent<Image>().enabled = false;
			Child(m, "CurrentBundleText", typeof(Text));
			Child(m, "BytesText", typeof(Text));
			Transform bar = Child(m, "LoadBarBG", typeof(Image)).transform;
			Child(Child(bar, "StepFillMask").transform, "StepFill", typeof(Image)).GetComponent<Image>().fillAmount = 0f;
			Child(Child(bar, "TotalFillMask").transform, "TotalFill", typeof(Image)).GetComponent<Image>().fillAmount = 0f;
			Child(Child(bar, "RunnerTrack").transform, "Runner", typeof(Image), typeof(LoadingRun));
			Child(m, "LoadingText", typeof(TextMeshProUGUI), typeof(LoadingTextChange)).GetComponent<LoadingTextChange>().flavorText =
				Tips.Select(t => new StringNxArray { strings = t }).ToArray();

			InitMenuHelper helper = menu.AddComponent<InitMenuHelper>();
			Transform data = Panel(m, "UseCellularDataPrompt", false);
			Art(data, "Message", Sprite("Use mobile data to download?"));
			Art(data, "Yes", Sprite("Yes")).AddComponent<Button>().onClick.AddListener(helper.OnCellularDataYes);
			Art(data, "No", Sprite("No")).AddComponent<Button>().onClick.AddListener(helper.OnCellularDataNo);
			Transform retry = Panel(m, "TryAgainPrompt", false);
			Art(retry, "Message", Sprite("No connection"));
			Art(retry, "TryAgain", Sprite("Try again")).AddComponent<Button>().onClick.AddListener(helper.OnTryAgain);
			Art(retry, "Quit", Sprite("Quit")).AddComponent<Button>().onClick.AddListener(helper.OnQuit);
			return menu;
		}
	}

	/// <summary>Prints what the player sees of the download beside its texts: each step with its KB and
	/// fills, the stickers and the panels fading in and out.</summary>
	public class LoadingScreenWatch : MonoBehaviour
	{
		readonly Dictionary<Animator, int> triggersSeen = new Dictionary<Animator, int>();
		string step;

		void LateUpdate()
		{
			foreach (Animator a in FindObjectsOfType<Animator>())
			{
				triggersSeen.TryGetValue(a, out int seen);
				for (; seen < a.triggers.Count; seen++)
					Console.WriteLine("[screen] " + Device.PathOf(a.transform) + (a.triggers[seen] == "thing" ? " sticker shows" : a.triggers[seen] == "In" ? " fades in" : " fades out"));
				triggersSeen[a] = seen;
			}
			InitMenuHelper menu = FindObjectOfType<InitMenuHelper>();
			if (menu == null)
				return;
			Transform m = menu.transform;
			string text = m.Find("CurrentBundleText").GetComponent<Text>().text;
			if (text == step)
				return;
			if (step != null)
				Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[screen] step \"{0}\" ends at {1}, step fill {2:F2}, total fill {3:F2}", step,
					m.Find("BytesText").GetComponent<Text>().text, m.Find("LoadBarBG/StepFillMask/StepFill").GetComponent<Image>().fillAmount,
					m.Find("LoadBarBG/TotalFillMask/TotalFill").GetComponent<Image>().fillAmount));
			Console.WriteLine("[screen] step \"" + text + "\"");
			step = text;
		}
	}
}
