/*
 * Shows the assigned Transform's name in this object's Text every frame, even in the editor, or a
 * prompt when none is set.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GetName : MonoBehaviour
{
    public Transform Trans;
    private Text TextField;

    private void Update()
    {
        if (!TextField)
            TextField = GetComponent<Text>();

        if (Trans == null)
        {
            TextField.text = "Attach transform...";
        }
        else
        {
            TextField.text = Trans.name;
        }
    }
}
