/*
 * Pairs the label and value texts of one menu row.
 */
using UnityEngine;
using TMPro;

public class MenuOptionPair : MonoBehaviour
{
    public TextMeshProUGUI _label;
    public TextMeshProUGUI _value;
}
