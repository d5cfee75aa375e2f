using System;
using System.Collections.Generic;
using System.Linq;
namespace MidBoss.Environments
{
	public class RoomPicker
	{
        private double total;
        private List<Type> types;
        private List<double> chances;

		public RoomPicker()
		{
		    this.types = new List<Type>();
            this.chances = new List<double>();
		}

        public void Add(Type type, double chance)
        {
            types.Add(type);
            chances.Add(chance);
            total += chance;
        }

        public void Remove(Type type)
        {
            int ind = -1;
            for (int i = 0; i < types.Count; i++)
                if (types[i] == type)
                {
                    ind = i;
                    break;
                }
            if (ind >= 0 && ind < types.Count && ind < chances.Count) //i don't want an exception here.
            {
                total -= chances[ind];
                types.RemoveAt(ind);
                chances.RemoveAt(ind);
            }
        }

		public BaseRoom Random(Random random, Level parent, LevelGenerator generator, int x, int y)
		{
		    if (this.total <= 0) return null;
			double rand = random.NextDouble() * total;
            int j = 0;
		    while (j < chances.Count - 1 && rand > chances[j]) rand -= chances[j++];
            //guaranteed to terminate - so long as total is the correct size and there are no exceptions in operation, there will be a terminating condition.
			var type = types[j];
            return (BaseRoom)Activator.CreateInstance(type, new object[] { parent, generator, x, y });
		}
	}
}
