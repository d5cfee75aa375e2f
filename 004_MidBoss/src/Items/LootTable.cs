/*
 * Picks a random item type from weighted tables. A table holds its own weighted entries plus
 * nested tables, and Range is the sum of its own weight and each nested table's Range.
 * Roll(Random) draws a number below Range, and Roll(long) walks the table's own entries first and
 * then its nested tables, recursing until some weight interval contains the number. Tables built
 * as singletons are registered by runtime type, so only the first instance of a type runs
 * AddEntries and later instances reuse its lists and total. Clear empties that registry, so the
 * next construction of each type builds its entries afresh.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.Items
{
    public class LootTable
    {
        /// <summary>
        /// Keyed by the concrete runtime type, not by LootTable, so each subclass gets its own
        /// registered instance.
        /// </summary>
        static private Dictionary<Type, LootTable> singletons = new Dictionary<Type, LootTable>();
        
        private List<KeyValuePair<long, Type>> items;
        private List<LootTable> subTables;
        /// <summary>
        /// Sum of the weights in items only; nested tables are added on top of this in Range.
        /// </summary>
        private long max;
        private bool singleton;
        
        /// <summary>
        /// Instances that already exist keep the lists they hold; only tables constructed
        /// afterwards rebuild their entries.
        /// </summary>
        static public void Clear()
        {
            singletons.Clear();
        }
        
        public LootTable() : this(false) {}
        protected LootTable(bool singleton)
        {
            Init(singleton);
        }
        
        /// <summary>
        /// Runs inside the base constructor, so the overriding AddEntries executes before the
        /// subclass constructor body.
        /// </summary>
        protected void Init(bool singleton)
        {
            this.singleton = singleton;
            if (this.singleton)
            {
                Type key = GetType();
                if (singletons.ContainsKey(key))
                {
                    LootTable table = singletons[key];
                    
                    // The lists are taken by reference while max is copied as a number.
                    items = table.items;
                    subTables = table.subTables;
                    max = table.max;
                }
                else
                {
                    singletons[key] = this;
                    
                    items = new List<KeyValuePair<long, Type>>();
                    subTables = new List<LootTable>();
                    
                    AddEntries();
                }
            }
            else
            {
                items = new List<KeyValuePair<long, Type>>();
                subTables = new List<LootTable>();
                
                AddEntries();
            }
        }
        
        protected virtual void AddEntries()
        {
        }
        
        /// <summary>
        /// Weights are interval widths, not probabilities: the chance of T is range divided by this
        /// table's Range, and a zero range entry can never be picked.
        /// </summary>
        public void Add<T>(long range) where T : ILoot
        {
            items.Add(new KeyValuePair<long, Type>(range, typeof(T)));
            max += range;
        }
        
        public void AddTable(LootTable table)
        {
            subTables.Add(table);
        }
        
        /// <summary>
        /// A draw above lootChance yields null without rolling; with the default 1.0 the check
        /// always passes, since NextDouble stays below 1. The roll then lies in [0, Range), and a
        /// table whose Range is zero rolls 0 and returns null.
        /// </summary>
        public Type Roll(Random random, double lootChance = 1.0)
        {
            if (random.NextDouble() > lootChance)
            {
                return null;
            }
            
            long range = Range;
            long roll = (long)(random.NextDouble() * range);
            
            return Roll(roll);
        }
        
        /// <summary>
        /// Own entries occupy [0, max) in insertion order and nested tables follow in the order
        /// they were added, whatever order Add and AddTable were called in. Example: weights 10 and
        /// 20 plus one nested table of Range 50; roll 25 passes the first (25 - 10 = 15) and lands
        /// on the second, while roll 40 becomes 10 and goes to the nested table. A roll at or past
        /// Range returns null.
        /// </summary>
        public Type Roll(long roll)
        {
            if (roll < max)
            {
                foreach (KeyValuePair<long, Type> item in items)
                {
                    if (roll < item.Key)
                    {
                        return item.Value;
                    }
                    
                    roll -= item.Key;
                }
            }
            else
            {
                roll -= max;
                
                foreach (LootTable table in subTables)
                {
                    // Each nested Range is recomputed recursively on every roll.
                    long range = table.Range;
                    
                    if (roll < range)
                    {
                        return table.Roll(roll);
                    }
                    
                    roll -= range;
                }
            }
            
            return null;
        }
        
        public long Range
        {
            get
            {
                long range = max;
                
                foreach (LootTable table in subTables)
                {
                    range += table.Range;
                }
                
                return range;
            }
        }
        
        public bool Singleton
        {
            get { return singleton; }
        }
    }
}
