/*
 * Holds the player's statue state: fragment counts, owned statues and a nested StatueArray. The
 * constructor sizes the fragment array, loads probability JSON from a Resources text asset and
 * builds StatueArray with one entry per fragment key, each holding three empty statue lists. Buff
 * totals the values of owned statues of one type. Statues raises an event when items are added or
 * removed by index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UserFaneConfig
{
	public UserFaneConfig()
	{
        CrystalFragments = new int[12];
        Statues = new CollectionChangeNotifyList<Statue>();
        StatueArray = new List<List<List<Statue>>>();
        // Resources.Load yields null for a missing asset, so .text then throws and construction
        // fails.
        StatueProbabilityJson json = JsonHelper.ToObjects<StatueProbabilityJson>(Resources.Load<TextAsset>("Data/StatueProbability").text);
        var statueTypes = new Dictionary<FragmentType, List<StatueType>>() 
        {
            {
                FragmentType.金,
                new List<StatueType>() 
                {
                    StatueType.ProductionGold,
                    StatueType.ProductionWood,
                    StatueType.ProductionStone,
                    StatueType.ProductionIron,
                    StatueType.ProductionAllResource
                }
            }, 
            {
                FragmentType.木,
                new List<StatueType>()
                {
                    StatueType.DefenceHP,
                    StatueType.DefenceAttack
                }
            },
            {
                FragmentType.水,
                new List<StatueType>() 
                {
                    StatueType.AtkHP,
                    StatueType.AtkDPS
                }
            },
            {
                FragmentType.火,
                new List<StatueType>()
                {
                    StatueType.DarkWarshipEnergy,
                    StatueType.DarkResourceBonus,
                    StatueType.DarkCrystalProbability
                }
            }
        };
        var ratioIndex = new[] { 0, 5, 7, 9 };
        
        // StatueArray ends up with four groups in the dictionary's key enumeration order, each of
        // three lists, so StatueArray[k][g] is valid for k 0 to 3 and g 0 to 2.
        foreach (FragmentType type in statueTypes.Keys)
        {
            var statueGroups = new List<List<Statue>>();
            for (int i = 0; i < 3; i++)
            {
                var statues = new List<Statue>();
                for (int j = 0; j < 100; j++)
                {
                }
                statueGroups.Add(statues);
            }
            StatueArray.Add(statueGroups);
        }
	}

    /// <summary>
    /// Walks the cumulative ratios until they reach a roll between 0.00 and 0.98 (the int
    /// Random.Range excludes 99) and returns the value at that index, or the last value if values
    /// is shorter. For example, ratios 0.5, 0.3, 0.2 and a roll of 0.62 give values[1]. Ratios that
    /// sum to less than the roll run past the end and throw.
    /// </summary>
    private float GetRandomValue(List<float> ratios, List<float> values)    {
        var rondom = Random.Range(0, 99) / 100.0f;
        var i = 0;
        var current = ratios[0];        
        while (rondom > current)        {
            i++;
            current += ratios[i];
        }
        return i < values.Count ? values[i] : values.Last();
    }

    public float Buff(StatueType type)    {
        var array = Statues.Where(s => s.Type == type).ToArray();
        return array.Length > 0 ? array.Sum(s => s.Value) : 0;
    }

    /// <summary>
    /// 一号位晶片编号 二号位晶片编号 三号位
    /// 市场  
    /// 防卫  
    /// 攻击  
    /// 暗河号 
    /// </summary>
    public int[] CrystalFragments;//获得且累计的晶片碎片，可以合成出以下顺序的战斗晶片
    public CollectionChangeNotifyList<Statue> Statues;//获得神像
    public int Powder;//对应建筑loadingData.serverTime_BuildingFinish
    public Statue BuildingStatue;
    public List<List<List<Statue>>> StatueArray;
    public int StartBuildingTime;
    public int TotalBuildingTime;
}

/// <summary>
/// The hiding methods run only through a CollectionChangeNotifyList reference; calls made through
/// List&lt;T&gt; or its interfaces, and Insert, AddRange or Clear, raise no event.
/// </summary>
public class CollectionChangeNotifyList<T> : List<T>
{
    public class CollectionChangedEventArgs : System.EventArgs
    {
        public T Item;
        public CollectionChangeAction Action;
        public CollectionChangedEventArgs(T item, CollectionChangeAction action) //带参数构造函数
        { 
            Item = item;
            Action = action;
        } 
    }

    public enum CollectionChangeAction
    {
        Add,
        Remove
    }

    public event System.EventHandler<CollectionChangedEventArgs> CollectionChangedEvent;

    public new void Add(T item)
    {
        base.Add(item);
        OnCollectionChanged(item, CollectionChangeAction.Add);
    }
    public new bool Remove(T item)
    {
        // Removing by item raises no event; only RemoveAt notifies a removal.
        return base.Remove(item);
    }

    public new void RemoveAt(int index)
    {
        // Read before removal so the event can carry the removed item.
        T item = this[index];
        base.RemoveAt(index); 
        OnCollectionChanged(item, CollectionChangeAction.Remove);
    }

    void OnCollectionChanged(T item, CollectionChangeAction action)
    {
        if (CollectionChangedEvent != null)
            CollectionChangedEvent(this,new CollectionChangedEventArgs(item, action)); 
    } 
 
}
