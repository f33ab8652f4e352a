using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Shared art assets: the heroes' animation data (index = hero id), the courier animation and
    /// the materials used to grey out, flash or restore a model. Loaded once from Resources.
    /// </summary>
    public class AssetsCollection : ScriptableObject
    {
        private static AssetsCollection mInstance;

        public static AssetsCollection instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = Resources.Load<AssetsCollection>("Collections/AssetsCollection");
                }
                return mInstance;
            }
        }

        public List<SkeletonDataAsset> heroAnimaAssets = new List<SkeletonDataAsset>();
        public SkeletonDataAsset courierAnimationAsset;
        public Material greyCoatMat;
        public Material fillableWhiteMat;
        public Material skeletonDefaultMat;

        /// <summary>
        /// An id without an asset gives null, which the show-off effect skips.
        /// </summary>
        public SkeletonDataAsset GetHeroAnimaAsset(int pHeroId)
        {
            if (pHeroId >= 0 && pHeroId < heroAnimaAssets.Count)
            {
                return heroAnimaAssets[pHeroId];
            }
            return null;
        }
    }
}
