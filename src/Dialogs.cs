/*
 * Sits on the DialogsPanel object of each scene and holds what DialogsController works with: the
 * dialog prefabs, the shared backdrop, the loaders, the scene's UI root and the panels that the
 * level and tutorials use. It registers itself with DialogsController when the scene loads.
 */
using UnityEngine;

public class Dialogs : MonoBehaviour
{
	public GameObject[]		dialogsWindows;
	public GameObject		dialogsBackground;
	public GameObject		loader;
	public GameObject		firstLoader;
	public GameObject		root;
	public GameObject		anchorLeft;
	public GameObject		anchorTop;
	public GameObject		background;
	public GameObject		backgroundPanel;
	public AudioListener	audioListener;
	public PreLevelTutorialPanelManager		prelevelTutorial;
	public FinishLevelAnimationManager		finishLevelAnimationManager;
	
	private void Awake()
	{
		DialogsController.Instance.RegisterDialogs(this);
	}
}
