/*
 * Holds one column of buttons for ChoicesController. OnChoice sends MethodName by SendMessage to
 * Target, and does nothing when Target is unset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceTargetList : MonoBehaviour
{
    public  List<Button> buttons;
    public GameObject Target;//着火先Target
    public string MethodName;

    void Start()
    {
        

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnChoice()
    {
        if (Target != null)
        {
            Target.SendMessage(MethodName);
            
        }
    }
}
