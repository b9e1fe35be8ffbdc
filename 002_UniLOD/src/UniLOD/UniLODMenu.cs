/*
 * Adds five items under the editor's UniLOD menu, and each opens one window type through
 * EditorWindow.GetWindow. That call reuses an open window of the type instead of making a second
 * one.
 */
using UnityEditor;

namespace UniLOD
{
    /// <summary>
    /// The editor's "UniLOD" menu: each item opens its window.
    /// </summary>
    public static class UniLODMenu
    {
        /// <summary>
        /// EditorApplication.ExecuteMenuItem matches this path string, so renaming it changes the
        /// path that callers must pass.
        /// </summary>
        [MenuItem("UniLOD/Editor")]
        static void OpenEditor() {
            EditorWindow.GetWindow(typeof(LODEditorInternal));
        }

        [MenuItem("UniLOD/Creator")]
        static void OpenCreator() {
            EditorWindow.GetWindow(typeof(LODCreatorInternal));
        }

        [MenuItem("UniLOD/Simplify")]
        static void OpenSimplify() {
            EditorWindow.GetWindow(typeof(LODSimplifyInternal));
        }

        [MenuItem("UniLOD/Options")]
        static void OpenOptions() {
            EditorWindow.GetWindow(typeof(LODOptionsInternal));
        }

        [MenuItem("UniLOD/About")]
        static void OpenAbout() {
            EditorWindow.GetWindow(typeof(LODAboutInternal));
        }
    }
}
