/*
 * In Awake, destroys the referenced VkApi object when a VkApi instance already exists, then always
 * destroys its own object.
 */
using UnityEngine;

public class VKInstanceCheck : MonoBehaviour 
{
    [SerializeField]
	private	com.playGenesis.VkUnityPlugin.VkApi vkApi;

	void Awake()
	{
		if(com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance != null)
		{
			Destroy(vkApi.gameObject);
		}
		Destroy(this.gameObject);
	}
}
