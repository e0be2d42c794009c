/*
 * Moves the object upward in bursts: a countdown runs down each frame, and once it drops below
 * zero the object climbs at chargeSpeed units per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterMoveUp : MonoBehaviour
{
    private float currentDashTime;
    public float maxChargeTime = 1f;
    public float chargeSpeed = 1f;
    public float chargeStoppingSpeed = 0.1f;
    private float timeLeftUnitlCharge = 1f;


    // Start is called before the first frame update
    void Start() {
        currentDashTime = maxChargeTime;
    }

    // Update is called once per frame
    void Update()
    {
        timeLeftUnitlCharge -= Time.deltaTime;

        if (timeLeftUnitlCharge < 0) {
            transform.position += new Vector3(0, (chargeSpeed * Time.deltaTime), 0);

            // Every climbing frame starts another coroutine, and each one resets the countdown to
            // one second after a one-second wait, which ends the climb.
            StartCoroutine(WaitThenStop());
        }
    }

    IEnumerator WaitThenStop() {
        yield return new WaitForSeconds(1);

        timeLeftUnitlCharge = 1;
    }
}
