using UnityEngine;

public class PastilleAchievments : MonoBehaviour 
{
	// static event déclenche l'UpdatedMe générale avec "PastilleAchievments.Up()"
	public static event System.Action UpdateMe = delegate {}; // permet seulement d'éviter une erreur null donc c'est pas obligé
	public static void Up()
	{
		UpdateMe();
	}
	public void Awake()
	{
		UpdateMe += Me;
		Me();
	}

	void OnDestroy()
	{
		UpdateMe -= Me;
	}

	void Me()
	{
		gameObject.SetActive(AchievmentsList.I.pastille);
	}
}
