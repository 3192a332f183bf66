/*
 * Only in VR, every 0.1 s walks the child hierarchy and gives each active Image without
 * IgnoreRayCast a trigger BoxCollider sized to its RectTransform. Existing colliders are resized
 * the same way. Each processed element is also pushed forward in local z, so deeper and later
 * elements sit in front of earlier ones. Recursion does not go into Buttons or InputFields.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateCollisionForCanvasChild : MonoBehaviour
{
    
    private float collisionCheckTimer;
    private int m_beforeNest;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        collisionCheckTimer += Time.deltaTime;
        // When not in VR the timer is not reset, so once past 0.1 s the check repeats every frame
        // until isVR becomes true.
        if (collisionCheckTimer >= 0.1f)
        {
            //VR以外はやめとく
            if (!InputManager.isVR)
            {
                return;
            }
            collisionCheckTimer = 0;
            // m_beforeNest counts the recursions made so far in this pass, so it starts again at
            // zero every pass.
            m_beforeNest = 0;
            AddCollision(this.transform, 0);
        }
    }
    //文字を描くUIにColliderを端っこからつける
    //ヒットしてるかの判定にはイベントトリガーを使用する
    void AddCollision(Transform parent, int nest)
    {
        
       
        int count = 0;

        foreach (Transform child in parent)
        {
            //キャンバス内のすべてのゲームオブジェクトを調査する
            //判定中のUI上に置かれているか、属しているボタンなどにIgnoreRayCast.csがついているかどうか
            if (child.GetComponent<IgnoreRayCast>() == null && child.GetComponent<Image>() != null)
            {
                //判定中のUIが表示される対象でなければ飛ばす
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }

                //すでにObjectにColliderが付属しているか
                if (child.GetComponent<BoxCollider>() == null)
                {
                    //なかったら創る              
                    count++;
                    BoxCollider boxCollider = child.gameObject.AddComponent<BoxCollider>();
                    RectTransform rect = child.GetComponent<RectTransform>();
                    boxCollider.size = new Vector3(rect.sizeDelta.x, rect.sizeDelta.y, 0.1f);
                    boxCollider.isTrigger = true;
                    //当たり判定の位置を調整
                    child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, -1f * (nest + m_beforeNest) - (count * 0.1f));
                }
                else
                {
                    //あったら現在のサイズの代入
                    count++;
                    BoxCollider boxCollider = child.gameObject.GetComponent<BoxCollider>();
                    RectTransform rect = child.GetComponent<RectTransform>();
                    boxCollider.size = new Vector3(rect.sizeDelta.x, rect.sizeDelta.y, 0.1f);
                    //当たり判定の位置を調整
                    child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, -1f * (nest + m_beforeNest) - (count * 0.1f));
                }
            }

        
            // After each recursive call m_beforeNest grows, which pushes later sibling subtrees
            // one unit further forward.
            if (child.childCount > 0 && child.GetComponent<Button>() == null && child.GetComponent<InputField>() == null)
            {
                //子供がいる場合再帰的に関数を呼び出す
                AddCollision(child, nest + 1);
                m_beforeNest++;
            }
        }
    }
}
