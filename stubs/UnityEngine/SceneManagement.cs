// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the functions the host
// registers under their build index; LoadScene takes effect at the end of the frame (see Engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public enum LoadSceneMode
	{
		Single
	}

	public static class SceneManager
	{
		internal static Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
		internal static int s_ToLoad = -1;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene( int _BuildIndex )
		{
			s_ToLoad = _BuildIndex;
		}

		// Host side: what the editor's build settings would hold.
		public static void Register( int _BuildIndex, Action _Build )
		{
			s_Scenes[ _BuildIndex ] = _Build;
		}

		internal static void Loaded( int _BuildIndex )
		{
			foreach( Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[ 0 ] )
			{
				Engine.Try( () => handler( new Scene { buildIndex = _BuildIndex }, LoadSceneMode.Single ) );
			}
		}

		internal static void Reset()
		{
			sceneLoaded = null;
			s_ToLoad = -1;
		}
	}
}
