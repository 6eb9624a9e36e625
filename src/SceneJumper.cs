using UnityEngine;
using UnityEngine.SceneManagement;
using System.Diagnostics.CodeAnalysis;

//when a game is starting at a layer that is not the first layer, we want it to jump automatically to first layer
public class SceneJumper : MonoBehaviour {
	
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public string SceneName;

	void Awake()
	{
		Check();
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	/// <summary>
	/// This flag is static, so once the start scene has been seen, later loads never redirect
	/// again.
	/// </summary>
	private static bool startedWithRightScene = false;
	
	void Check()
	{
		if(!startedWithRightScene)
		{
            if(SceneManager.GetActiveScene().name == SceneName)
			{	
				startedWithRightScene = true;
			}
			else
            {
				SceneManager.LoadScene(SceneName);
			}
		}
	}
	
	/// <summary>
	/// The check runs again in the newly loaded scene, then only this component is removed.
	/// </summary>
	void OnSceneLoaded(Scene sc, LoadSceneMode mode)
	{
		Check();
		Destroy(this);
	}
}
