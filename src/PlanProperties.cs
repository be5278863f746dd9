/*
 * Serializable plan data. PayWallManager reads these fields by name through reflection, so a
 * renamed field no longer matches its info row's label.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlanProperties
{
    public string title;
    public string memberValue;
    public string invitesValue;
    public string brainstormValue;

    public bool memberManagement;
    public bool use_background, use_anonym_note, use_vote, use_brainstorm_report, have_additional_workspace;
}

[Serializable]
public class InfoProperties
{
    public string infoLabel;
}
