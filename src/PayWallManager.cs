/*
 * Shows a chosen plan. Each info row reads the PlanProperties field named by its label through
 * reflection and shows it as a number, infinity or yes/no. The plan with the matching title is
 * then highlighted and every other plan is unselected.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PayWallManager : MonoBehaviour
{
    public List<InfoObject> infoObjects;
    public List<PlanObject> planObjects;

    public void SwitchPlanObjects(PlanObject newPlan)
    {
        System.Type type = typeof(PlanProperties);

        foreach (InfoObject io in infoObjects)
        {
            string value = io.infoValue.infoLabel;
            // Labels must match a public field name exactly, such as "use_vote"; unknown labels
            // and fields that are neither string nor bool leave the row unchanged.
            FieldInfo field = type.GetField(value);
            if (field != null)
            {
                object result = field.GetValue(newPlan.planValue);

                if (result is string strResult)
                {
                    io.SetValue(strResult);
                }
                else if (result is bool boolResult)
                {
                    io.SetValue(boolResult);
                }
            }
        }

        foreach (PlanObject pObj in planObjects)
        {
            if (pObj.planValue.title == newPlan.planValue.title)
            {
                pObj.SelectPlan();
            }
            else
            {
                pObj.DeselectPlan();
            }
        }
    }
}
