using UnityEngine;
using UnityEngine.UI;

public class UiUtils
{
    public UiUtils()
    {

    }

    public static void TrySetUiText(GameObject root, string[] path, string uiElementName, string textData)
    {
        GameObject currentRoot = root;

        //Traverse the child gameobjects
        if (path != null)
        {
            for (int i = 0; i < path.Length; ++i)
            {
                //Find the child
                Transform childRoot = currentRoot.transform.Find(path[i]);

                //If the child doesn't exist
                if (childRoot == null)
                {
                    //Early out
                    return;
                }

                //Progress down the hierarchy
                currentRoot = childRoot.gameObject;
            }
        }

        //Find the UI element
        Transform uiElement = currentRoot.transform.Find(uiElementName);
        if (uiElement != null)
        {
            //Does it have a text component?
            Text textComponent = uiElement.GetComponent<Text>();

            //If the text component exists
            if (textComponent != null)
            {
                //Set the text
                textComponent.text = textData;
            }
        }
    }
}
