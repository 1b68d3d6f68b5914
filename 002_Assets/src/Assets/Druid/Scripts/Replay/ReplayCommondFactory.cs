/*
 * Turns recorded replay entries back into FrameCommond objects by looking up a JSON deserializer
 * under the command's type name. Awake publishes this component as the static Instance and
 * registers the known command types, so Deserialized returns commands only after Awake has run.
 * Serialized simply forwards to JsonHelper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Messages;

public class ReplayCommondFactory : MonoBehaviour
{
    public static ReplayCommondFactory Instance;

    private Dictionary<string, Func<string, FrameCommond>> dict = new Dictionary<string, Func<string, FrameCommond>>();

    private void Awake()
    {
        Instance = this;
        Initialize();
    }

    private void Initialize()
    {
        Register<BattleCommond.BeginBattle>();
        Register<BattleCommond.CreateTroop>();
        Register<BattleCommond.CraeteSkill>();
        Register<BattleCommond.BattleRetreat>();
        Register<BattleCommond.StartRetreat>();
    }


    public string Serialized<T>(T commond) where T : FrameCommond
    {
        return JsonHelper.ToString(commond);
    }

    public FrameCommond Deserialized(string type, string serialize)
    {
        if (dict.TryGetValue(type, out var value))
        {
            return value(serialize);
        }
        else
        {
            Debug.Log(" dont register this commond ! ");
            return null;
        }
    }


    void Register<T>() where T : FrameCommond
    {
        // The key is the type's simple Name without namespace, and it must equal the type string
        // stored with each replay entry; assigning through the indexer means registering a type
        // twice replaces the earlier entry instead of throwing.
        dict[typeof(T).Name] = (x) => JsonHelper.ToObjects<T>(x);
    }



}
