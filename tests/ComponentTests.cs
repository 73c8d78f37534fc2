/*
 * Checks the prefab components shipped in the asset bundle and the Helpers extension methods by
 * building small GameObject trees and asserting on the results. Components are added to an
 * inactive object, configured, and then activated, so they start with their fields already set.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using Xunit;

namespace RiskOfNoir.Tests
{
    // The bundle's prefab components and Helpers, as the engine runs them
    public class ComponentTests
    {
        /// <summary>
        /// Parents a new named object under parent, producing paths such as "Armature/Hip" for the
        /// components to resolve.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        /// <summary>
        /// A model root carrying a ModelSkinController; tests hang their bone and mesh trees under
        /// it.
        /// </summary>
        private static GameObject Model()
        {
            var model = new GameObject("mdlNoir");
            model.AddComponent<ModelSkinController>();
            return model;
        }

        [Fact]
        public void InsertBonesPutsItsBonesAfterTheAfterPathBoneUntilDestroyed()
        {
            var model = Model();
            var armature = Child(model, "Armature");
            var hip = Child(armature, "Hip");
            var spine = Child(hip, "Spine");
            var bodyMesh = Child(model, "BodyMesh").AddComponent<SkinnedMeshRenderer>();
            var hatMesh = Child(model, "HatMesh").AddComponent<SkinnedMeshRenderer>();
            bodyMesh.bones = new[] { armature.transform, hip.transform, spine.transform };
            hatMesh.bones = new[] { armature.transform };

            // The component sits on a holder, not on an inserted bone
            var coat = Child(hip, "Coat");
            var firstBone = Child(coat, "CoatBone");
            var secondBone = Child(firstBone, "CoatTipBone");
            // Kept inactive until the fields are set, because Unity runs Awake and OnEnable only
            // once the object becomes active.
            coat.SetActive(false);
            var insertBones = coat.AddComponent<InsertBones>();
            insertBones.afterPath = "Armature/Hip";
            // "NoSuchMesh" checks that an unknown renderer path is skipped without stopping the
            // others.
            insertBones.rendererPaths = new List<string> { "BodyMesh", "HatMesh", "NoSuchMesh" };
            insertBones.newBones = new List<Transform> { firstBone.transform, secondBone.transform };
            coat.SetActive(true);

            // Hip is bone 1 of BodyMesh, so the two new bones go in at index 2 and Spine moves
            // from index 2 to 4. HatMesh has no Hip and keeps its one bone.
            Assert.Equal(new[] { armature.transform, hip.transform, firstBone.transform, secondBone.transform, spine.transform }, bodyMesh.bones);
            Assert.Equal(new[] { armature.transform }, hatMesh.bones);

            // Destroying the holder takes the inserted bones out again, restoring both arrays.
            Object.Destroy(coat);

            Assert.Equal(new[] { armature.transform, hip.transform, spine.transform }, bodyMesh.bones);
            Assert.Equal(new[] { armature.transform }, hatMesh.bones);
        }

        [Fact]
        public void AddDynamicCollidersGivesEachDynamicBoneTheCollidersAtItsPaths()
        {
            var model = Model();
            var head = Child(model, "Head");
            var headColliders = new[] { head.AddComponent<DynamicBoneCollider>(), head.AddComponent<DynamicBoneCollider>() };
            Child(model, "Hand").AddComponent<DynamicBoneCollider>();

            var tie = Child(model, "Tie");
            tie.SetActive(false);
            var dynamicBones = new[] { tie.AddComponent<DynamicBone>(), tie.AddComponent<DynamicBone>() };
            // Head has two colliders and Hand has one; only Head is listed, along with a missing
            // path that adds nothing.
            tie.AddComponent<AddDynamicColliders>().paths = new List<string> { "Head", "NoSuchBone" };
            tie.SetActive(true);

            // Every DynamicBone on the object gets the same list, holding both Head colliders in
            // order and not Hand's.
            Assert.All(dynamicBones, dynamicBone => Assert.Equal(headColliders, dynamicBone.m_Colliders));
        }

        [Fact]
        public void ClonePrefabKeepsAnInactiveCopyWhoseInstancesLoseClone()
        {
            var original = new GameObject("NoirHat");

            var prefab = Helpers.ClonePrefab(original);

            Assert.Equal("NoirHat", prefab.name);
            // The copy is held inactive, so its own components do not run, and it carries a
            // RemoveClone that the source never receives.
            Assert.False(prefab.activeInHierarchy);
            Assert.True(prefab.TryGetComponent(out RemoveClone _));
            Assert.False(original.TryGetComponent(out RemoveClone _));

            // An instance of an instance made in the hidden holder comes out as "NoirHat(Clone)(Clone)"
            var hiddenInstance = Object.Instantiate(prefab, prefab.transform.parent);
            // The second copy sits under an active model, so it runs; its name shows both
            // "(Clone)" suffixes removed.
            var instance = Object.Instantiate(hiddenInstance, Model().transform);

            Assert.Equal("NoirHat", instance.name);
        }

        [Fact]
        public void WithComponentAddsAndConfiguresWithTryComponentOnlyWhereThereIsNone()
        {
            var model = Model();

            Assert.Same(model, model.WithComponent<ModelLocator>(locator => locator.modelTransform = model.transform));
            Assert.Same(model.transform, model.GetComponent<ModelLocator>().modelTransform);

            // WithTryComponent skips an object that already has the component, including its
            // configure action, so modelTransform stays set; CharacterModel was absent, so it is
            // added.
            model.WithTryComponent<ModelLocator>(locator => locator.modelTransform = null);
            model.WithTryComponent<CharacterModel>();
            Assert.Single(model.GetComponents<ModelLocator>());
            Assert.Same(model.transform, model.GetComponent<ModelLocator>().modelTransform);
            Assert.Single(model.GetComponents<CharacterModel>());

            var brim = new GameObject("Brim");
            brim.transform.parent = model.transform;
            // This GetChild overload both returns child 0 and hands it out through the out
            // parameter.
            Assert.Same(brim.transform, model.transform.GetChild(0, out var child));
            Assert.Same(brim.transform, child);
        }
    }
}
