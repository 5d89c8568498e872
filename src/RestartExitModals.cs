/*
 * Asks for confirmation before restarting or leaving the minigame, hiding any game over modal
 * first. Both paths reset the game through NewGame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartExitModals : MonoBehaviour
{    
    public ConfirmModal restartModal;
    public ConfirmModal exitModal;
    public GameObject GameOverModal;


    private void Start()
    {

    }

    public void NewGame()
    {
        // Empties the current game's field, stores the state, saves progress, then reloads the
        // active scene.
        UserProgress.Current.GetGameState<GameState>(UserProgress.Current.CurrentGameId).SetField(new int[0]);
        UserProgress.Current.SaveGameState(UserProgress.Current.CurrentGameId);
        UserProgress.Current.Save();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void RestartOnClickNeedConfirm()
    {
        if (GameOverModal)
        {
            GameOverModal.SetActive(false);
        }
        // The second callback, for cancel, does nothing, so dismissing the modal leaves the game
        // as it was.
        restartModal.SetupModal(()=>
        {
            NewGame();
        }, ()=>
                {
        });

        restartModal.showModal();

     }

    public void ExitOnClickNeedConfirm()
    {
        if (GameOverModal)
        {
            GameOverModal.SetActive(false);
        }

        exitModal.SetupModal(()=>
        {
            back();
        }, ()=>
                {
        });

        exitModal.showModal();

    }

    public void back()
    {
        LoaderSettings loaderSettings = new LoaderSettings()
        {
            loaderPreset = LoaderPreset.COTTAGE,
            nextScenes = new string[]
            {
                "HomeInterior_Art"
            }
        };
        // The loader is started before NewGame resets the saved game and reloads the current
        // scene.
        LoaderManager.instance.Load(loaderSettings);

        // reset minigame 
        NewGame();
    }


}
