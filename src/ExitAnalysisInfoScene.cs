/*
 * Returns from the analysis info scene to the world scene if analysis was opened directly from the
 * world, otherwise to the Reversi scene.
 */
using UnityEngine;

public class ExitAnalysisInfoScene : MonoBehaviour
{

    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void ExitScene()
    {
        if (GameManager.instance.DirectlyGoneIntoSlideAnalysisFromWorld)
        {
            GameManager.instance.GoToWorldScene();
        }
        else
        {
            GameManager.instance.GoToReversiScene();
        }
    }


}
