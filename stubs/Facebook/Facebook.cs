// Stand-in for the Facebook Unity SDK's Facebook namespace: the callback delegate, the HTTP methods,
// the platform component types and the factory that keeps them on the "UnityFacebookSDKPlugin" object.
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod { GET, POST, DELETE }

	public interface IFacebook { }

	public class AndroidFacebook : MonoBehaviour, IFacebook { }

	public static class FBComponentFactory
	{
		const string gameObjectName = "UnityFacebookSDKPlugin";

		public static T GetComponent<T>() where T : MonoBehaviour
		{
			GameObject go = GameObject.Find(gameObjectName);
			if (go == null)
			{
				go = new GameObject(gameObjectName);
				go.hideFlags = HideFlags.HideInHierarchy;
				Object.DontDestroyOnLoad(go);
			}
			T component = go.GetComponent<T>();
			if (component == null)
				component = go.AddComponent<T>();
			return component;
		}
	}
}
