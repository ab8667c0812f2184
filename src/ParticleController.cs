/*
 * Spawns pooled effect prefabs at a transform's position and rotation. The scene fills ArrayEffect
 * and Awake publishes Instance. A missing array, an index past its end or an empty slot is
 * skipped.
 */
using UnityEngine;

public class ParticleController : MonoBehaviour
{
    public static ParticleController Instance;

    // Effect prefabs indexed by EFFECT_TYPE; each carries DespawnAfterSeconds.
    public GameObject[] ArrayEffect;

    void Awake()
    {
        Instance = this;
    }

    public void ShowEffect(EFFECT_TYPE type, Transform pos)
    {
        int index = (int)type;
        if (ArrayEffect == null || index >= ArrayEffect.Length || ArrayEffect[index] == null)
            return;
        SimplePool.Spawn(ArrayEffect[index], pos.position, pos.rotation);
    }
}
