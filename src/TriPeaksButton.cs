/*
 * Wires the sibling Button in Start to load the TriPeaks scene on click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TriPeaksButton : MonoBehaviour {
	void Start() {
		this.gameObject.GetComponent<Button>().onClick.AddListener(onClick);
	}
	public void onClick(){
		SceneManager.LoadScene ("TriPeaks");
	}
}
