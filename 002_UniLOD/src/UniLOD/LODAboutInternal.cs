/*
 * Editor window that draws a centered about panel with an optional logo image above three stacked
 * text rows.
 */
using UnityEngine;
using UnityEditor;

namespace UniLOD
{
	public class LODAboutInternal : EditorWindow 
	{
		/// <summary>
		/// Runs once, before the type is first used, and loads the logo from a fixed project path;
		/// if nothing is found there, Logo stays null and OnGUI leaves out the image row.
		/// </summary>
		static LODAboutInternal()
		{
			Object LogoAsset = AssetDatabase.LoadAssetAtPath(
				"Assets/Editor/UniLOD/Logo/UniLODLogo.png",
				typeof(Texture));
			if(LogoAsset != null)
				Logo = (Texture)LogoAsset;
		}

		private static Texture Logo;
		
		protected void OnGUI()
		{
			if(Logo != null)
			{
				EditorGUILayout.BeginHorizontal();
				// A flexible space on each side of the label splits the spare width evenly, which
				// centers the label in its row.
				GUILayout.FlexibleSpace();
				GUILayout.Label(Logo);
				GUILayout.FlexibleSpace();
				EditorGUILayout.EndHorizontal();
			}

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("Version 1.0 BETA 1");
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();
			
			// Adds a small vertical gap between text rows.
			EditorGUILayout.Space();

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("The author is not responsible for any damage caused by the use of this software.");
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();
			
			EditorGUILayout.Space();
			
			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("UniLOD developed by Alex \"Sample\" Doe");
			GUILayout.FlexibleSpace();
			EditorGUILayout.EndHorizontal();
		}
	}
}
