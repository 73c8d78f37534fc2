/*
 * When the component wakes, splices extra bone transforms into the bone arrays of chosen skinned
 * mesh renderers, right after a named bone. It removes them again on destroy. Awake records each
 * renderer it changed, so OnDestroy undoes only those.
 */
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace RiskOfNoir
{
	// ReSharper disable once UnusedType.Global
	public class InsertBones : MonoBehaviour
	{
		public string afterPath;
		public List<string> rendererPaths = new List<string>();
		public List<Transform> newBones = new List<Transform>();

		private readonly List<SkinnedMeshRenderer> modifiedRenderers = new List<SkinnedMeshRenderer>();
		
		public void Awake()
		{
			var modelTransform = GetComponentInParent<ModelSkinController>().transform;
			var afterTransform = modelTransform.Find(afterPath);
			
			foreach (var path in rendererPaths)
			{
				var skinnedMeshRenderer = modelTransform.Find(path)?.GetComponent<SkinnedMeshRenderer>();
				if (!skinnedMeshRenderer)
					continue;

				var bones = skinnedMeshRenderer.bones;
				// IndexOf gives -1 when the bone is absent, so an index of 0 marks a renderer to
				// skip.
				var index = System.Array.IndexOf(bones, afterTransform) + 1;
				if (index == 0)
					continue;

				System.Array.Resize(ref bones, bones.Length + newBones.Count);
				// Shifts the tail right to open a gap. For example, with 5 bones, index 2 and 2
				// new bones, elements 2..4 move to 4..6, then the new bones fill 2..3.
				System.Array.Copy(bones, index, bones, index + newBones.Count, bones.Length - newBones.Count - index);
				newBones.CopyTo(bones, index);
				skinnedMeshRenderer.bones = bones;
				modifiedRenderers.Add(skinnedMeshRenderer);
			}
		}
		
		public void OnDestroy()
		{
			foreach (var renderer in modifiedRenderers)
			{
				if (!renderer)
					continue;

				var bones = renderer.bones;
				// Finds the inserted block by its first new bone, then shifts the tail back over
				// it before shrinking.
				var index = System.Array.IndexOf(bones, newBones[0]);

				System.Array.Copy(bones, index + newBones.Count, bones, index, bones.Length - index - newBones.Count);
				System.Array.Resize(ref bones, bones.Length - newBones.Count);
				renderer.bones = bones;
			}
			
			modifiedRenderers.Clear();
		}
	}
}
