/*
 * Component on the boss's first child that holds the anchor point and piggy effect prefab read by
 * BigBossController.onCreate.
 */
using UnityEngine;

namespace IdleDefense
{
    public class BigBossInfo : MonoBehaviour
    {
        public Transform gPointObject;
        public Transform piggyEffect;
    }
}
