/* A plain stand-in for Unity's UI and scene loading: just what the game's scripts and example/ call. */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI {
	public class Text : Behaviour { public string text; }
	public class Image : Behaviour { public float fillAmount = 1; }
	public class AspectRatioFitter : Behaviour {}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static Dictionary<int, Action> scenes = new();

		/// <summary>
		/// Runs the scene at once; Unity finishes loading on the next frame.
		/// </summary>
		public static void LoadScene (int sceneBuildIndex) {
			foreach (GameObject g in GameObject._all.ToArray())
				Object.Destroy(g);
			scenes[sceneBuildIndex]();
		}
	}
}
