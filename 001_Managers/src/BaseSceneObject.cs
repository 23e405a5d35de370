/*
 * Gives each scene object a unique Id from a static counter in Init, starting at 1, then hands the
 * parameters to the Init0 override hook.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Managers
{
    public class BaseSceneObject : MonoBehaviour
    {

        static int IdGen = 0;
        public int Id { get; private set; }

        public void Init(Dictionary<string, object> param)
        {
            Id = ++IdGen;
            Init0(param);
        }

        public virtual void Init0(Dictionary<string, object> param)
        {
        }
    }
}
