/*
 * Menu buttons that asynchronously load the schools scene or the admins scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;


public class AvanzadoScr : MonoBehaviour
{
	public void PulsarColegios()
	{
		SceneManager.LoadSceneAsync("EscenaColegios");
	}

	public void PulsarAdmins()
	{
		SceneManager.LoadSceneAsync("EscenaAdmins");
	}
}
