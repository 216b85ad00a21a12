/*
 * Extension methods on IArticySubDialog: GetVignettesTypes labels every vignette "Evidence", one
 * entry per GetVignettes item, and GetSpecialVignettes returns three false flags.
 */
using System.Collections.Generic;
using System.Linq;
using ArticyEngine;

public static class IArticySubDialogExtension2
{
    public static List<string> GetVignettesTypes(this IArticySubDialog subDialog)
    {
        List<string> l_Vignettes = new List<string>();
        for (int i = 0; i < subDialog.GetVignettes().Count; i++)
            l_Vignettes.Add("Evidence");
        return l_Vignettes;
    }

    public static List<bool> GetSpecialVignettes(this IArticySubDialog subDialog)
    {
        return new bool[3].ToList();
    }
}
