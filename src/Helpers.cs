/*
 * Static helpers for copying prefabs and building objects. ClonePrefab copies objects under an
 * inactive holder kept across scene loads. The With methods add components fluently. The Throw
 * checks raise ElementException with an element index, which TryCatchThrow wraps in a
 * FieldException carrying a field message.
 */
using System;
using UnityEngine;

namespace RiskOfNoir
{
	// ReSharper disable once UnusedType.Global
    public static class Helpers
    {
        private static GameObject prefabHolder;
        public static GameObject ClonePrefab(GameObject gameObject)
        {
            // Unity's overloaded bool check also recreates the holder if it was destroyed, not
            // only when it was never made.
            if (!prefabHolder)
            {
                prefabHolder = new GameObject("PrefabHolder");
                UnityEngine.Object.DontDestroyOnLoad(prefabHolder);
                prefabHolder.SetActive(false);
            }
            
            var result = UnityEngine.Object.Instantiate(gameObject, prefabHolder.transform);
            // The clone sits under an inactive parent, so RemoveClone wakes only in later active
            // instances, stripping their "(Clone)" suffixes; the clone itself gets the source name
            // directly below.
            result.AddComponent<RemoveClone>();
            result.name = gameObject.name;
            
            return result;
        }
        
        /// <summary>
        /// Returns the child and also hands it out through the out parameter, so a caller can fetch
        /// and keep it inline in one expression.
        /// </summary>
        public static Transform GetChild(this Transform transform, int index, out Transform child)
        {
            return child = transform.GetChild(index);
        }
        
        public static GameObject WithComponent<T>(this GameObject gameObject, Action<T> modifier = null) where T : Component
        {
            T component = gameObject.AddComponent<T>();
            modifier?.Invoke(component);
            return gameObject;
        }

        /// <summary>
        /// Unlike WithComponent, this adds nothing and skips the modifier when the object is
        /// missing or already has a T; the object is returned either way.
        /// </summary>
        public static GameObject WithTryComponent<T>(this GameObject gameObject, Action<T> modifier = null) where T : Component
        {
            if (gameObject && !gameObject.GetComponent<T>())
            {
                T component = gameObject.AddComponent<T>();
                modifier?.Invoke(component);
            }
            
            return gameObject;
        }
        
        public static T ThrowIfEquals<T>(int index, string message, T value, T expected) where T : Enum
        {
            if (value.Equals(expected))
                throw new ElementException(index, message);

            return value;
        }

        /// <summary>
        /// The element index must be below the array length, e.g. index 3 on a 3-element array
        /// throws ElementException, as does a null array.
        /// </summary>
        public static T ThrowIfOutOfBounds<T>(int index, string message, T[] array, int elementIndex) where T : class
        {
            if (array == null || array.Length <= elementIndex)
                throw new ElementException(index, message);
            
            return array[elementIndex];
        }
        
        public static T ThrowIfNull<T>(int index, string message, T value) where T : class
        {
            if (value == null)
                throw new ElementException(index, message);

            return value;
        }
        
        /// <summary>
        /// Any exception from action, including ElementException, is rethrown as a FieldException
        /// whose message is the given text and whose InnerException is the original.
        /// </summary>
        public static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                throw new FieldException(message, e);
            }
        }
    }
}
