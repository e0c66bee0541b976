// Stand-in for Cinemachine (a Unity package): the virtual camera's transposer settings and the
// brain's update method, as the game's scripts set them. Nothing moves a camera.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        readonly CinemachineTransposer transposer = new CinemachineTransposer();

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase { return transposer as T; }
    }

    public class CinemachineComponentBase { }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0, 0, -10);
        public float m_XDamping = 1f, m_YDamping = 1f, m_ZDamping = 1f;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public enum UpdateMethod
        {
            FixedUpdate,
            LateUpdate,
            SmartUpdate
        }

        public UpdateMethod m_UpdateMethod = UpdateMethod.SmartUpdate;
    }
}
