using UnityEngine;

/// <summary>
/// Holds the intro, workshop and game views; each swap shows its own view and hides the other two.
/// </summary>
public class OBillMeAfineiNaGrapswKwdika : MonoBehaviour
{
    public GameObject IntroView;
    public GameObject WorkshopView;
    public GameObject GameView;

    public void SwapToIntro()
    {
        SwapTo(IntroView);
    }

    public void SwapToWorkshop()
    {
        SwapTo(WorkshopView);
    }

    public void SwapToGame()
    {
        SwapTo(GameView);
    }

    public void CloseIntro()
    {
        IntroView.SetActive(false);
    }

    private void SwapTo(GameObject view)
    {
        IntroView.SetActive(view == IntroView);
        WorkshopView.SetActive(view == WorkshopView);
        GameView.SetActive(view == GameView);
    }
}
