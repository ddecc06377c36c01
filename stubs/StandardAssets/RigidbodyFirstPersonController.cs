// Stand-in for Standard Assets' rigidbody first-person controller: only its camera and the
// MouseLook whose Shoot(kick) pitches that camera up by kick degrees.
using System;
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class RigidbodyFirstPersonController : MonoBehaviour
    {
        public Camera cam;
        public MouseLook mouseLook = new MouseLook();

        private void Start()
        {
            mouseLook.Init(transform, cam.transform);
        }
    }

    [Serializable]
    public class MouseLook
    {
        Transform cameraTransform;

        public void Init(Transform character, Transform camera)
        {
            cameraTransform = camera;
        }

        public void Shoot(float kick)
        {
            cameraTransform.localRotation = Quaternion.Euler(-kick, 0f, 0f) * cameraTransform.localRotation;
        }
    }
}
