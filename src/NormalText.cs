/*
 * A subclass of Text that adds no members.
 */
using UnityEngine;
using UnityEngine.UI;

public class NormalText : Text {

}
