/*
 * Loads assets from the Resources folder through a queue drained by a coroutine that Start
 * launches, so requests made before Start wait in the queue. Each request is an object array of
 * location and DR, and the loaded object, null when nothing is found, goes straight to the DR's
 * SetSrc. Progress is counted in resources, not bytes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniLOD {
	public class AssetResourceManagerInternal : MonoBehaviour {
		private List<object[]> LoadingQueue = new List<object[]>();
		
		/// <summary>
		/// Real-time budget in seconds for loading within one frame.
		/// </summary>
		private float LoadingUpdateInterval = 0.3f;
		
		public float TotalLoadingSize;
		public float CurrentLoadingSize;
		
		private bool LoadCounterActive;
		
		protected void Start() {
			StartCoroutine(ResourceLoader());
		}
		
		public void LoadResource(string Location, DR DR) {
			DR.Init(Location, DR.ResManagerType.AssetResource);
			
			if (LoadCounterActive) {
				TotalLoadingSize += 1f; //Just count the resources, since it's not easy to count total bytes
			}
			
			LoadingQueue.Add(new object[] {Location, DR});
		}
		
		private IEnumerator ResourceLoader() {
			while (true) {
				//Check LoadingQueue
				float PreviousTime = 0f;
				//Start time
				float StartTime = Time.realtimeSinceStartup;
				// At least one request runs per frame because PreviousTime starts at zero; with
				// loads of 0.12 s each, three run (0.12, 0.24, 0.36) before the coroutine yields.
				while (((LoadingQueue.Count != 0) && (PreviousTime < LoadingUpdateInterval))) {
					string Location = (string)LoadingQueue[0][0];
					DR DR = (DR)LoadingQueue[0][1];
					LoadingQueue.RemoveAt(0);
					CurrentLoadingSize += 1f;		//Just count resources, since it's not easy to get the number of bytes
					UnityEngine.Object Loaded = Resources.Load(Location, DR.GetSourceType());
					DR.SetSrc(Loaded);
					
					PreviousTime = Time.realtimeSinceStartup - StartTime;
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		public void RemoveReference(DR Resource) {
			Resource.Loaded = false;
		}
		
		#region Loading Statistics
		
		public void StartLoadCounter() {
			LoadCounterActive = true;
		}
		
		public void StopLoadCounter() {
			LoadCounterActive = false;
		}
		
		public float GetLoadProgress() {
			if (TotalLoadingSize != 0f) {
				return CurrentLoadingSize/TotalLoadingSize;
			}
			else {
				return -1;
			}
		}
		
		#endregion
	}
}
