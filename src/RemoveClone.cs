/*
 * When the component wakes, strips every occurrence of the "(Clone)" marker from the object's
 * name, e.g. "Cube(Clone)(Clone)" becomes "Cube".
 */
using UnityEngine;

namespace RiskOfNoir
{
    public class RemoveClone : MonoBehaviour
    {
        public void Awake()
        {
            var clonePostfix = "(Clone)";
            var name = base.name;
            int index;

            while ((index = name.IndexOf(clonePostfix, System.StringComparison.Ordinal)) > -1)
            {
                var end = index + clonePostfix.Length;
 
                if (end >= name.Length)
                    end = name.Length;
 
                name = name.Remove(index, end - index);
            }
            
            base.name = name;
        }
    }
}
