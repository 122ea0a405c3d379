/*
 * Static helpers for building and searching the UI hierarchy: a cached lookup of the scene's
 * UIRoot object, reparenting with a reset local transform, and path-based lookup of child objects
 * and their components. GetComponent goes through FindGo, so both trim the path and return null on
 * a miss.
 */
using UnityEngine;
using GameCore;
using LitJson;
using System;
using System.Security.Cryptography;

namespace Utils
{
    public class UIHelper
    {
        protected GameObject uiGO;
        protected UIPanel uiPanel;
        private GameObject mask;

        private static GameObject uiRoot = null;
        static public GameObject GetUIRoot()
        {
            // Unity's null check is also true for a destroyed object, so a destroyed root is
            // searched for again.
            if (uiRoot == null)
            {
                uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>().gameObject;
            }

            return uiRoot;
        }


        /// <summary>
        /// When either object is null nothing changes and go is returned as given.
        /// </summary>
        static public GameObject AddChild(GameObject parent, GameObject go, Vector3 position, Quaternion rotation)
        {
            if (go != null && parent != null)
            {
                Transform t = go.transform;
                t.parent = parent.transform;
                t.localPosition = position;
                t.localRotation = rotation;
                t.localScale = Vector3.one;

                // The child takes the parent's layer, so layer-based culling and raycasts treat it
                // like its parent.
                go.layer = parent.layer;
            }
            return go;
        }
        static public GameObject AddChild(GameObject parent, GameObject go)
        {
            return AddChild(parent, go, Vector3.zero, Quaternion.identity);
        }
        static public GameObject AddChild(GameObject parent, GameObject go, Vector3 position)
        {
            return AddChild(parent, go, position, Quaternion.identity);
        }

        static public GameObject FindGo(GameObject go, string path)
        {
            Transform tf = go.transform.Find(path.Trim());
            if (tf != null)
            {
                return tf.gameObject;
            }

            Output.Error("Error FindGo Find ", path);
            return null;
        }

        static public TT GetComponent<TT>(GameObject go, string path) where TT : UnityEngine.Component
        {
            GameObject g = FindGo(go, path.Trim());

            if (g != null)
            {
                return g.GetComponent<TT>();
            }
            return null;
        }
    }
}
