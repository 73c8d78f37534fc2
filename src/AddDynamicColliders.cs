/*
 * At Awake, resolves each listed path under the transform holding the nearest ModelSkinController
 * in the parents, gathers the DynamicBoneCollider components found there, and appends them to the
 * collider lists of every DynamicBone on this object.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace RiskOfNoir
{
	// ReSharper disable once UnusedType.Global
	public class AddDynamicColliders : MonoBehaviour
	{
		public List<string> paths = new List<string>();
		
		public void Awake()
		{
			var modelTransform = GetComponentInParent<ModelSkinController>().transform;
			var dynamicBoneColliders = new List<DynamicBoneCollider>();

			foreach (var path in paths)
			{
				var transform = modelTransform.Find(path);
				// Paths that resolve to nothing are skipped silently.
				if (transform)
					dynamicBoneColliders.AddRange(transform.GetComponents<DynamicBoneCollider>());
			}

			foreach (var dynamicBone in this.GetComponents<DynamicBone>())
				dynamicBone.m_Colliders.AddRange(dynamicBoneColliders);
		}
	}
}
