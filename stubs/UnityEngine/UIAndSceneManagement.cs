// Stand-ins for Unity's UI Text and SceneManager.
namespace UnityEngine.UI {
	/// <summary>
	/// Unity's Text is a MonoBehaviour; this one is a Component.
	/// </summary>
	public class Text : Component {
		public string text = "";
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static System.Collections.Generic.Dictionary<string, System.Action> scenes = [];
		internal static string loading;
		public static void LoadScene(string sceneName) => loading = sceneName;
	}
}
