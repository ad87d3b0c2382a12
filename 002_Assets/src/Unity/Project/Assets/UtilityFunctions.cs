/*
 * Static helpers shared across the game: climbing to an ancestor, telling knights and corpses
 * apart by layer, searching a transform hierarchy by name depth first, comparing vector directions
 * and building download URLs.
 */
using UnityEngine;
using System.Collections;

public class Util : MonoBehaviour {
	
	public static GameObject GetParent(GameObject obj){
		// Stops at the first object, starting with obj itself, that has a Controller component, or
		// else at the top of the hierarchy.
		while(obj.transform.parent != null && !obj.GetComponent("Controller"))
			obj = obj.transform.parent.gameObject;
		return obj;
	}
	
	public static bool IsKnightOrCorpse(Component obj){
		return IsKnight(obj) || IsCorpse(obj);
	}
	public static bool IsKnightOrCorpseByName(Component obj){
		return obj.name == "Knight" || obj.name == "Bip001";
	}
	public static bool IsKnight(Component obj){
		// Knights and corpses are told apart only by layer, Player versus Body.
		return obj.gameObject.layer == LayerMask.NameToLayer("Player");
	}
	
	public static bool IsKnightDying(Component obj){
		if(IsKnight(obj)){
			KnightDeaths death = obj.GetComponent(typeof(KnightDeaths)) as KnightDeaths;
			if(death && death.IsDying()){
				return true;
			}
		}
		return false;
	}
	
	public static bool IsCorpse(Component obj){
		return obj.gameObject.layer == LayerMask.NameToLayer("Body");
	}
		
	public static bool InDebugMode(){
		return Application.isEditor || Debug.isDebugBuild ? true : false;
	}
	
	public static GameObject GetKnight(){
		return GameObject.FindGameObjectWithTag("Player");
	}
	
	public static Transform FindChildRecursive(Transform root, string name){
		// Searches pre-order, checking root before its children, and returns the first match in
		// that order, or null if there is none.
		if(root.name == name)
			return root;
		
		//recursively check for this object.
		foreach(Transform child in root){
			Transform correctObject = FindChildRecursive(child, name);
			if(correctObject)
				return correctObject;
		}
		
		return null;
	}	
	
	public static ArrayList FindChildrenRecursive(Transform root, string name){
		ArrayList children = new ArrayList();
		FindChildrenRecursive_RECURSE(root, name, children);
		return children;
	}
	
	private static void FindChildrenRecursive_RECURSE(Transform root, string name, ArrayList children){
		// Collects every match in pre-order, not just the first, by adding to the shared list in
		// place.
		if(root.name == name)
			children.Add(root);
		
		//recursively check for this object.
		foreach(Transform child in root)
			FindChildrenRecursive_RECURSE(child, name, children);
	}
	
	public static bool VectorsAreSame(Vector3 a, Vector3 b){
		return VectorsAreSame(a, b, 0.99f);
	}
	
	public static bool VectorsAreSame(Vector3 a, Vector3 b, float error){
		// Compares directions only, since normalizing drops length; with the default 0.99 the
		// vectors must be within about 8 degrees of each other.
		return Vector3.Dot(a.normalized, b.normalized) > error ? true : false;
	}
	
	public static string GetURL(string remainder){
		return "http://downloads.example/app/" + remainder;
	}
}
