using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

// Frame clock for CryRibbon: Time.frameCount while playing, else the edit-mode frame that each Tick advances.
// Tick runs from the editor's update and draws the previews registered in CryRibbon.EditInstances.
#if UNITY_EDITOR
[InitializeOnLoad]
#endif
public static class CryEditClock
{
	private static int s_editFrame;

#if UNITY_EDITOR
	static CryEditClock()
	{
		EditorApplication.update += Tick;
	}
#endif

	public static int Frame
	{
		get { return Application.isPlaying ? Time.frameCount : s_editFrame; }
	}

	public static void Tick()
	{
		s_editFrame++;
		for (int i = 0; i < CryRibbon.EditInstances.Count; ++i)
			CryRibbon.EditInstances[i].EditorTick();
	}
}
