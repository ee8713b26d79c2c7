using UnityEngine;

public class TutorialMenuHandler : MonoBehaviour
{
    public TutorialMenuHandler()
    {

    }

    // Start is called before the first frame update
    public void Start()
    {

    }

    public void ContinueClicked_Screen1()
    {
        GameManager.instance.ContinueFromTutorialScene1();
    }

    public void ContinueClicked_Screen2()
    {
        GameManager.instance.ContinueFromTutorialScene2();
    }
}
