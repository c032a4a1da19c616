// Plain stand-in for Cinemachine, which can't be had here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera { GameObject VirtualCameraGameObject { get; } }

    [Serializable]
    public struct LensSettings { public float OrthographicSize; }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        internal static readonly List<CinemachineVirtualCamera> all = new List<CinemachineVirtualCamera>();
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10 };
        public GameObject VirtualCameraGameObject => gameObject;
        void Awake() { if (!all.Contains(this)) all.Add(this); }
        void OnDestroy() => all.Remove(this);
    }

    public class CinemachineBrain : MonoBehaviour
    {
        // The live camera: the first awake virtual camera that is active and enabled.
        public ICinemachineCamera ActiveVirtualCamera
        {
            get
            {
                all.RemoveAll(v => v == null);
                // Takes the first registered camera that is enabled and active and ignores
                // Priority and blending, unlike Cinemachine, which picks the highest-priority live
                // camera and blends.
                foreach (var v in all) if (v.enabled && v.gameObject.activeInHierarchy) return v;
                return null;
            }
        }

        static List<CinemachineVirtualCamera> all => CinemachineVirtualCamera.all;

        void LateUpdate()
        {
            var vcam = ActiveVirtualCamera as CinemachineVirtualCamera;
            var cam = GetComponent<Camera>();
            if (vcam == null || cam == null) return;
            transform.position = vcam.transform.position;
            transform.rotation = vcam.transform.rotation;
            cam.orthographicSize = vcam.m_Lens.OrthographicSize;
        }
    }
}
