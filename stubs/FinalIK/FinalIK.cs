// Stand-in for RootMotion FinalIK (an IK solver, not rebuilt here): the solvers' weights are kept, nothing is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// Unlike FinalIK, weights are only stored; no bones move.
    /// </summary>
    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public float IKPositionWeight = 1f;
        public FBIKChain rightArmChain = new FBIKChain();
        public FBIKChain leftArmChain = new FBIKChain();
    }

    [Serializable]
    public class FBIKChain
    {
        public IKConstraintBend bendConstraint = new IKConstraintBend();
    }

    [Serializable]
    public class IKConstraintBend
    {
        public float weight = 1f;
    }

    [Serializable]
    public class IKSolverLookAt
    {
        public float IKPositionWeight = 1f;

        public void SetLookAtWeight(float weight)
        {
            IKPositionWeight = Math.Clamp(weight, 0f, 1f);
        }
    }
}
