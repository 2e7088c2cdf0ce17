// Stand-in for Cinemachine (Unity.Cinemachine): lens, pan/tilt turning the camera, mouse look input.
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Unity.Cinemachine
{
    [Serializable] public struct LensSettings { public float FieldOfView; }

    [Serializable] public struct InputAxis { public float Value; }

    public class CinemachineCamera : MonoBehaviour
    {
        public LensSettings Lens = new() { FieldOfView = 40 };
    }

    public class CinemachinePanTilt : MonoBehaviour
    {
        public InputAxis PanAxis, TiltAxis;
        private void LateUpdate() => transform.rotation = Quaternion.Euler(TiltAxis.Value, PanAxis.Value, 0);
    }

    public class CinemachineInputAxisController : MonoBehaviour
    {
        [Serializable] public class Reader { public float Gain = 1; }
        [Serializable] public class Controller { public string Name; public Reader Input = new(); }

        public List<Controller> Controllers = new()
        {
            new Controller { Name = "Look Orbit X" },
            new Controller { Name = "Look Orbit Y", Input = new Reader { Gain = -1 } },
        };

        /// <summary>
        /// Unlike Cinemachine, whose controllers drive each axis from configured input and keep
        /// each axis's own range and wrap, this stub reads the legacy Mouse X/Y axes and picks the
        /// target axis by the controller's name.
        /// </summary>
        private void Update()
        {
            if (!TryGetComponent(out CinemachinePanTilt panTilt)) return;
            foreach (var c in Controllers)
            {
                if (c.Name.Contains("X"))
                    panTilt.PanAxis.Value = Mathf.Repeat(panTilt.PanAxis.Value + UnityEngine.Input.GetAxis("Mouse X") * c.Input.Gain + 180, 360) - 180;
                else if (c.Name.Contains("Y"))
                    panTilt.TiltAxis.Value = Mathf.Clamp(panTilt.TiltAxis.Value + UnityEngine.Input.GetAxis("Mouse Y") * c.Input.Gain, -70, 70);
            }
        }
    }
}
