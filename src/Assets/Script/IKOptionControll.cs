/*
 * Copies the inspector values into the Final IK solvers every frame: arm bend constraint weights,
 * the overall IK position weight, and the look-at weight when a LookAtIK is assigned.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class IKOptionControll : MonoBehaviour
{
	public float R_ElbowBend;
	public float L_ElbowBend;
	public float IKWeight;

	public float LookAtWeight;

	public FullBodyBipedIK ik;
	public LookAtIK lookAtIk;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		ik.solver.rightArmChain.bendConstraint.weight = R_ElbowBend;
		ik.solver.leftArmChain.bendConstraint.weight = L_ElbowBend;
		ik.solver.IKPositionWeight = IKWeight;

		if(lookAtIk!=null)
		{
			lookAtIk.solver.SetLookAtWeight(LookAtWeight);
		}

	}
}
