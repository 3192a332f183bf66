/*
 * Watches trigger contacts for DamageArea objects that are both fast and heavy enough, keeps the
 * strongest one reported since the last frame, and reports it to the owning MobCharacters. The
 * physics callbacks only record a candidate. LateUpdate then calls Danger with that area's
 * position, clears the candidate and restarts a quiet timer whose expiry calls DangerExit.
 */
using UnityEngine;

public class DangerSenceor : MonoBehaviour
{
    [SerializeField] MobCharacters parent;

    bool isDanger;
    DamageArea mostPowerDamageArea;

    float dangerExitTimer;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void LateUpdate()
    {
        // The candidate is cleared every frame, so strength is compared only among areas reported
        // since the previous LateUpdate.
        if (isDanger)
        {
            parent.Danger(mostPowerDamageArea.transform.position);
            mostPowerDamageArea = null;
            isDanger = false;
            dangerExitTimer = 0;
        }
        dangerExitTimer += Time.deltaTime;
        // Once 0.5 s pass with no new report, DangerExit is called again on every later frame
        // until a new danger is reported.
        if (dangerExitTimer > 0.5f)
        {
            parent.DangerExit();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        DamageArea newDamageARea = other.GetComponent<DamageArea>();
        if (newDamageARea)
        {
            // An area counts only if its speed reaches its own speedHanteiLine and mass times
            // speed exceeds 1000. For example, mass 50 at speed 25 gives 1250 and counts, while
            // speed 20 gives exactly 1000 and does not.
            if(newDamageARea.speed >= newDamageARea.speedHanteiLine && newDamageARea.mass * newDamageARea.speed > 1000)
            {
                if (mostPowerDamageArea == null || mostPowerDamageArea.speed * mostPowerDamageArea.mass < newDamageARea.speed * newDamageARea.mass)
                {
                    mostPowerDamageArea = newDamageARea;
                    isDanger = true;
                    return;
                }
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        DamageArea newDamageARea = other.GetComponent<DamageArea>();
        if (newDamageARea)
        {
            if (newDamageARea.speed >= newDamageARea.speedHanteiLine && newDamageARea.mass * newDamageARea.speed > 1000)
            {
                if (mostPowerDamageArea == null || mostPowerDamageArea.speed * mostPowerDamageArea.mass < newDamageARea.speed * newDamageARea.mass)
                {
                    mostPowerDamageArea = newDamageARea;
                    isDanger = true;
                    return;
                }
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        DamageArea newDamageARea = other.GetComponent<DamageArea>();
        if (newDamageARea)
        {
            // Leaving any DamageArea clears danger at once, even if other areas are still inside.
            parent.DangerExit();
            isDanger = false;
            return;
        }
    }
}
