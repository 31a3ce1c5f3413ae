/*
 * Provides a lazily created, lock-guarded single ElementalSettingsManager, reached only through
 * Instance because its constructor is private, and an ElementalSettings object that records one
 * element type.
 */
#region Using Statements

using System;
using MyNetwork;
using UnityEngine;
using Object = System.Object;

#endregion // Using Statements

/** Singleton class for general data about elementals.
 * */
public class ElementalSettingsManager
{
    private ElementalSettingsManager()
    {

    }

    /// <summary>
    /// Twelve zeros, one digit per skill slot, in the layout InitializeFromString reads as an empty
    /// tree.
    /// </summary>
    private const string CLEAR_TREE_INIT_DATA = 
        "000000000000";

    #region Singleton

    public static ElementalSettingsManager Instance
    {
        get
        {
            // The lock makes concurrent first calls create one instance.
            lock (objectlock)
            {
                if (instance == null)
                {
                    instance = new ElementalSettingsManager();
                }

                return instance;
            }

        }
    }

    private static object objectlock = new object();
    private static ElementalSettingsManager instance = null;


    #endregion // Singleton
}

public class ElementalSettings
{
    public ElementalSettings(ElementType element)
    {
        Element = element;
    }

    public ElementType Element { get; private set; }

    #region LOAD

    public void LocalLoad()
    {   
    }

    #endregion // LOAD


    /// <summary>
    /// Returns 1 for every kind.
    /// </summary>
    public float GetSkillTreeBonusValue(SkillTreeBonusKind kind)
    {
        return 1f;
    }
}
