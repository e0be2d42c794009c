/*
 * Any object carrying this component makes a colliding player play its poof animation.
 */
using UnityEngine;

public class DamageType : MonoBehaviour {

    public bool dealDamage;
}
