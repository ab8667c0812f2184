using UnityEngine;

// On an install-reward item's button; the item's name is its index.
public class SDKButton : MonoBehaviour
{
    public void OnClick()
    {
        SDKManager.Instance.Btn_InstallBonus_Click(int.Parse(transform.parent.name));
    }
}
