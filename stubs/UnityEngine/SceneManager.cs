// Stands in for Unity's scene loading: SceneManager and AsyncOperation. Scenes are the builders the host registered.
namespace UnityEngine
{
	public class AsyncOperation
	{
		internal string scene;
		internal int frame;		// the frame it was made in

		// Activation happens at the end of the frame in which this is true.
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : Time.frameCount > frame ? 0.9f : 0f; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The switch happens at the end of the frame.
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Engine.RequestSceneAsync(sceneName);
		}
	}
}
