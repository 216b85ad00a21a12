/*
 * Empty model that satisfies the clarification brand model interfaces.
 */
using UnityEngine;
using System;

using BelsaZa;

public class ClarificationBrandMockModel : IDisposable, IGUIModel, IClarificationBrandModel
{
    public ClarificationBrandMockModel()
    {

    }
    public void Dispose()
	{
	}
}
