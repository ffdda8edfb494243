/*
 * Holds inspector references to a label, two panels and account/password textboxes; no logic.
 */
using UnityEngine;

public class SelectAreaUI : MonoBehaviour{	
    public dfLabel InfoLabel;
    public dfControl CurAreaPanel;
    public dfControl SelectAreaPanel;
    public dfTextbox AccounTextbox;
    public dfTextbox PasswordTextbox;
}
