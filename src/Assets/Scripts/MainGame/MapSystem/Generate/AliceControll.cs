using UnityEngine;

/// <summary>
/// Start and Update here are empty, adding no per-frame work.
/// </summary>
public class AliceControll : CharacterBase
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
