/*
 * Editor asset listing heads; a head's list index doubles as its unlock index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Head Collection", menuName = "Head Collection")]
public class HeadCollection : ScriptableObject {

	public List<HeadClass> headList;
}
