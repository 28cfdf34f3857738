/*
 * Keeps one persistent GameObject that hosts a registry of CSingleton components, at most one per
 * type. MakeAlive finds or creates the hosting Service component. Add attaches a component of the
 * requested type to that object and records it in a Type-keyed map, Get adds on demand and returns
 * the stored instance, and Remove destroys and unregisters it. The map and the host object are
 * static, so every call shares them. Init should run first; on quit the map is cleared and the
 * host destroyed.
 */
using System;
using System.Collections.Generic;
using EvbeDor.Analytics;
using UnityEngine;

namespace EvbeDor
{
        //該当ゲームオブジェクトにつける
        public class Service : MonoBehaviour
        {
            /// <summary>
            /// Set by MakeAlive and never cleared, so once it is non-null Init returns immediately.
            /// </summary>
            protected static Service s_instance = null;
            private static GameObject s_gameObject = null;

            /// <summary>
            /// Holds one entry per component type; Add checks the key first, so a second Add of the
            /// same type leaves the first instance in place.
            /// </summary>
            private static Dictionary<System.Type, System.Object> s_serviceMap = new Dictionary<System.Type, System.Object>();

            private static void MakeAlive()
            {
                if (s_instance == null)
                {
                    // Reuses a Service already placed in a scene before creating one, so a single
                    // host object is shared.
                    s_instance = FindObjectOfType(typeof(Service)) as Service;
                    if (s_instance == null)
                    {
                        s_gameObject = new GameObject("Service");
                        // AddComponent runs Awake at once on an active object, so the new host is
                        // marked to survive scene loads before this returns.
                        s_instance = s_gameObject.AddComponent<Service>();
                    }
                    else
                    {
                        //すでに作ってある
                        s_gameObject = s_instance.gameObject;
                    }
                }
            }

            private void Awake()
            {
                DontDestroyOnLoad(this);
                gameObject.AddComponent<AudioListener>();
            }

            void OnApplicationPause(bool paused)
            {
                // Only the pause transition triggers the save; resuming passes false and does
                // nothing.
                if (paused == true)
                {
					D.SaveLog();
                }
            }

            void OnApplicationQuit()
            {
				D.SaveLog();
                // Clearing the map drops references to components that go away with the host
                // object on the next line.
                s_serviceMap.Clear();
                Destroy(s_gameObject);
            }

            void Update()
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    if(Input.GetKeyDown(KeyCode.Escape))
                    {
                        GameObject obj = GameObject.Find("ADUtilServiceManager");
                        obj.SendMessage("OnAndroidBackClicked");
                    }
                    else if (Input.GetKeyDown(KeyCode.Menu))
                    {
                        GameObject obj = GameObject.Find("ADUtilServiceManager");
                        obj.SendMessage("OnAndroidMenuClicked");
                    }					
                }
            }

            public static void Init()
            {
                if (s_instance != null)
                {
                    return;
                }

                // Init must run before any Get, Add or Remove, because those set s_instance and
                // this method would then return early, skipping the registration, helper start-up
                // and frame-rate cap below.
                MakeAlive();

                Add<SceneService>();

                AmazonS3Binding.MakeAlive();

                AnalyticsFileManager.MakeAlive();
                
                Application.targetFrameRate = 30;
            }

            public static T Get<T>() where T : CSingleton
            {
                /** WARNING: DO NOT call directly in OnDestroy() **/
                MakeAlive();
            
                //何もなかったら、作りますね
                Add<T>();
                return s_serviceMap[typeof(T)] as T;
            }

            public static void Remove<T>() where T : CSingleton
            {
                MakeAlive();

                if(s_serviceMap.ContainsKey(typeof(T)))
                {
                    // Unity's Destroy takes effect at end of frame, but the key is removed now, so
                    // a Get in the same frame adds a fresh component.
                    Destroy(s_serviceMap[typeof(T)] as T);
                    s_serviceMap.Remove(typeof(T));
                }
            }

            /* サービスを追加します */
            public static void Add<T>() where T : CSingleton
            {
                MakeAlive();

                if (s_serviceMap.ContainsKey(typeof(T)) == false)
                {
                    T service = s_gameObject.AddComponent<T>();
                    s_serviceMap.Add(typeof(T), service);
                }
            }
        }

        /// <summary>
        /// Has no members of its own; it is obtained like any other service through
        /// Service.Get&lt;TaskManager&gt;().
        /// </summary>
        public class TaskManager : CSingleton
        {
        }
}
