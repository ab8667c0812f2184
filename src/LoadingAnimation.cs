/*
 * Steps a UITexture's fill by changePercent every repeatRate seconds, wrapping to changePercent
 * once full; for example, 0.25 gives 0.25, 0.5, 0.75, 1, then 0.25.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour {
    public UITexture texture;
    public float changePercent, repeatRate;

    // Use this for initialization
    void Start() {
        InvokeRepeating("Load", 0, repeatRate);
    }

    void Load() {
        if(texture.fillAmount >= 1) {
            texture.fillAmount = changePercent;
        } else {
            texture.fillAmount += changePercent;
        }
    }
}
