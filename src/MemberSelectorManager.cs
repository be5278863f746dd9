/*
 * Fills its own transform with one MemberSelector per member from a JSON array, leaving out the
 * current member. It turns the rows' toggles and role dropdowns into JSON arrays.
 * GetSelectedMembers lists every checked row. The three Get…Participants methods compare the rows
 * with an existing participant list to give the rows to add, to update and to remove. Every array
 * is built by string concatenation, using the same dropdown-to-role mapping wherever a role is
 * sent.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class MemberSelectorManager : MonoBehaviour
{
    public GameObject prefabMember;
    public List<MemberSelector> memberSelectors = new List<MemberSelector>();

    GameManager gameManager;

    private void Start()
    {
        // Members spawned before Start are kept.
        if (memberSelectors.Count == 0) ClearChild();
        gameManager = FindFirstObjectByType<GameManager>();
    }

    /// <summary>
    /// Destroys every child row and empties memberSelectors, the list that every Get… method reads.
    /// </summary>
    void ClearChild()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        memberSelectors.Clear();
    }

    /// <summary>
    /// Appends rows without clearing earlier ones, so a second call lists the members again.
    /// GameManager is looked up here too in case Start has not run yet.
    /// </summary>
    public void SpawnMember(string json)
    {
        if (!gameManager)
        {
            gameManager = FindFirstObjectByType<GameManager>();
        }
        Debug.Log(json);

        var members = JArray.Parse(json);
        var memberList = members.Select(member => member.ToString()).ToList();

        foreach (var member in memberList)
        {
            var memberObject = JObject.Parse(member);

            // Both ids are compared as integers, so "07" matches "7"; if either fails to parse,
            // int.Parse throws.
            if (int.Parse(memberObject["idMember"].ToString()) != int.Parse(gameManager.idMember))
            {
                GameObject membersGameObject = Instantiate(prefabMember, transform);
                var memberSelectorScript = membersGameObject.GetComponent<MemberSelector>();
                memberSelectorScript.idMember = int.Parse(memberObject["idMember"]?.ToString());
                memberSelectorScript.SetText(memberObject["firstname"]?.ToString() + " " + memberObject["lastname"]?.ToString());
                memberSelectors.Add(memberSelectorScript);
            }
        }
    }

    /// <summary>
    /// Returns every checked row as {"idMb":…,"idBrRl":…}, or "[]" when none is checked. For
    /// example, member 4 with dropdown 0 and member 9 with dropdown 1 give
    /// [{"idMb":4,"idBrRl":3},{"idMb":9,"idBrRl":2}].
    /// </summary>
    public string GetSelectedMembers()
    {
        string memberJsonString = "[";

        foreach (var memberSelector in memberSelectors)
        {
            if (memberSelector.toggle.isOn)
            {
                int roleId = memberSelector.dropdown.value;
                // Dropdown value 1 maps to role 2; 0 and every other value map to 3.
                roleId = roleId == 0 ? 3 : roleId == 1 ? 2 : 3;
                memberJsonString += "{\"idMb\":" + memberSelector.idMember + ",\"idBrRl\":" + roleId + "},";
            }
        }

        // The trailing comma is cut only when an entry was added, since "[" alone has length 1.
        if (memberJsonString.Length > 1)
        {
            memberJsonString = memberJsonString.Remove(memberJsonString.Length - 1);
        }

        memberJsonString += "]";

        return memberJsonString;
    }
    
    /// <summary>
    /// Checked rows whose idMember is not yet among participants, with the same role mapping.
    /// </summary>
    public string GetAddedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string memberJsonString = "[";

        foreach (var memberSelector in memberSelectors)
        {
            if (memberSelector.toggle.isOn)
            {
                if (!participants.Exists(x => x.idMember == memberSelector.idMember))
                {
                    int roleId = memberSelector.dropdown.value;
                    roleId = roleId == 0 ? 3 : roleId == 1 ? 2 : 3;
                    memberJsonString += "{\"idMb\":" + memberSelector.idMember + ",\"idBrRl\":" + roleId + "},";
                }
            }
        }

        if (memberJsonString.Length > 1)
        {
            memberJsonString = memberJsonString.Remove(memberJsonString.Length - 1);
        }

        memberJsonString += "]";
        Debug.Log("Added participants : " + memberJsonString);
        return memberJsonString;
    }
    
    /// <summary>
    /// Selected members who are already participants and whose idBrainstormRole differs from the
    /// role their dropdown maps to.
    /// </summary>
    public string GetUpdatedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string memberJsonString = "[";

        foreach (var memberSelector in memberSelectors)
        {
            // For example, a stored role 3 with dropdown value 1 maps to 2, so the row is
            // included; with dropdown 0 or 2 it maps to 3 and is left out.
            if (memberSelector.toggle.isOn && participants.Exists(x => x.idMember == memberSelector.idMember && x.idBrainstormRole != (memberSelector.dropdown.value == 1 ? 2 : 3)))
            {
                int roleId = memberSelector.dropdown.value;
                roleId = roleId == 0 ? 3 : roleId == 1 ? 2 : 3;
                memberJsonString += "{\"idMb\":" + memberSelector.idMember + ",\"idBrRl\":" + roleId + "},";
            }
        }

        if (memberJsonString.Length > 1)
        {
            memberJsonString = memberJsonString.Remove(memberJsonString.Length - 1);
        }

        memberJsonString += "]";
        Debug.Log("Updated participants : " + memberJsonString);
        return memberJsonString;
    }
    
    /// <summary>
    /// Unchecked rows that are still participants; these entries carry only idMb, with no role.
    /// </summary>
    public string GetRemovedParticipants(List<BrainstormParticipantsProperties> participants)
    {
        string memberJsonString = "[";

        foreach (var memberSelector in memberSelectors)
        {
            if (!memberSelector.toggle.isOn && participants.Exists(x => x.idMember == memberSelector.idMember))
            {
                memberJsonString += "{\"idMb\":" + memberSelector.idMember + "},";
            }
        }

        if (memberJsonString.Length > 1)
        {
            memberJsonString = memberJsonString.Remove(memberJsonString.Length - 1);
        }

        memberJsonString += "]";
        Debug.Log("Removed participants : " + memberJsonString);
        return memberJsonString;
    }
    
    public class MemberList
    {
        public List<Member> members = new List<Member>();
    }

    public class Member
    {
        public int idMember;
        public string lastname;
        public string firstname;
        public int? idTeamLeader;
        public string libEntityRole;
    }
}
