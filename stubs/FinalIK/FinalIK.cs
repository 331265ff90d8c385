// Stand-in for Final IK's components and solvers (RootMotion.FinalIK, absent): data holders; no bones are bent.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class IKSolver
    {
        public class Bone
        {
            public float weight = 1f;
        }

        public float IKPositionWeight = 1f;
        public Vector3 IKPosition;
    }

    public class IKSolverLimb : IKSolver
    {
        public float IKRotationWeight = 1f;
        public Transform target;
    }

    public class IKSolverLookAt : IKSolver
    {
        public Transform target;
    }

    public class IKSolverAim : IKSolver
    {
        public Transform transform;
        public Vector3 axis = Vector3.forward;
        /// <summary>
        /// This stub starts with two bones of weight one, where Final IK's aim solver starts with
        /// an empty bones array.
        /// </summary>
        public Bone[] bones = { new Bone(), new Bone() };
    }

    public class LimbIK : MonoBehaviour
    {
        public IKSolverLimb solver = new IKSolverLimb();
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    public class AimIK : MonoBehaviour
    {
        public IKSolverAim solver = new IKSolverAim();

        // The aimed transform defaults to this component's own.
        private void Awake()
        {
            if (!solver.transform) solver.transform = transform;
        }
    }
}
