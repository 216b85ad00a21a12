/*
 * Demo view contract: a string property, a setter for a list of button names, and Initialize.
 */
using System.Collections.Generic;
using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// MV ISection demo.
/// </summary>
public interface MVPC_ISectionDemoView : IGUIView
{
	string Dummy { get; set; }

    void SetupButtonsNames(List<string> buttonsNames);

    void Initialize();
}
}
