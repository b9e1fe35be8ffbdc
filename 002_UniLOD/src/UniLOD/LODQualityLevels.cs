using System;
using System.Collections;
using System.Collections.Generic;

namespace UniLOD
{
	/// <summary>
	/// LOD quality levels. Default is at 100%, 50%, 10% distanced at 100, 200, 1000
	/// </summary>
	public static class LODQualityLevels
	{
        /// <summary>
        /// Each entry is {name, polygon fraction, default distance}, read back by position through
        /// the getters below.
        /// </summary>
        private static List<object[]> QualityLevels = new List<object[]>();

		private static float DefaultFadeDistance = 500;

		//static LOD Accessors
        public static int Count = 0;
		/// <summary>
		/// HighestQuality and FadeLevel are never reassigned here, so both stay 0, the highest
		/// polygon fraction after sorting.
		/// </summary>
		public static int HighestQuality = 0;
        public static int FadeLevel = 0;

		//Create valid levels
		static LODQualityLevels()
		{
			AddLevel("High", 1, 100);
			AddLevel("Medium", .5f, 200);
			AddLevel("Low", .1f, 1000);
		}

        /// <summary>
        /// Add a level of quality
        /// </summary>
        /// <param name="Name">Unique Name</param>
        /// <param name="PolygonPercent">% of polygons to reduce to. Between 0 and 1.</param>
        /// <param name="DefaultDisplayDistance">Default distance to switch to this LOD, closer being higher quality</param>
		private static void AddLevel(string Name, float PolygonPercent, float DefaultDisplayDistance)
		{
            QualityLevels.Add(new object[] { Name, PolygonPercent, DefaultDisplayDistance });
            // The list is re-sorted after every add so that index 0 is always the highest polygon
            // fraction.
            QualityLevels.Sort(CompareLODLevels);
            Count = QualityLevels.Count;
		}

		public static float GetDefaultFadeDistance()
		{
			return DefaultFadeDistance;
		}

		public static string GetLevelName(int Index)
		{
			return (string)QualityLevels[Index][0];
		}

		public static float GetPolyCount(int Index)
		{
			return (float)QualityLevels[Index][1];
		}

		public static float GetDefaultDistance(int Index)
		{
			return (float)QualityLevels[Index][2];
		}

        //Compare LODs for sorting
        private static int CompareLODLevels(object[] y, object[] x)
        {
            // The arguments are swapped to sort in descending order, giving High (1), Medium
            // (0.5), Low (0.1) at indices 0, 1, 2.
            return new CaseInsensitiveComparer().Compare(x[1], y[1]);
        }
    }
}
