using UnityEngine;
public class ChoiceReceptor : MonoBehaviour
{
    //選択用受け取りクラス　
    public UnityEngine.GameObject Target;
    public string MethodName;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnChoice()
    {
        // Calls MethodName on all Target components; no receiver logs an error.
        Target.SendMessage(MethodName);

    }
}
