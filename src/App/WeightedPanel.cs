/*
 * A UI window that carries a layout weight, 0.45 by default, and a list of child weighted panels.
 * GetTotalWeight adds this panel's weight to each child's total, recursively. A panel at 0.45 with
 * two children of 0.45 that have no children of their own gives 1.35.
 */
using System.Collections.Generic;
using ni.ui;

namespace App
{
	namespace DebugTools
	{
        public class WeightedPanel:UIWindowBase
		{
            private List<WeightedPanel>             subWindows=new List<WeightedPanel>();
            protected float                         Weight=0.45f;
			
            public          WeightedPanel(){}
			
            protected override void onCreated()          {}
            /// <summary>
            /// Only records the panel in the weight list. It does not attach it as a UI child.
            /// </summary>
            public  void            AddChild(WeightedPanel panel)                { subWindows.Add(panel);}
            /// <summary>
            /// Returns the live list, so changes made by a caller affect later GetTotalWeight
            /// results.
            /// </summary>
            public  List<WeightedPanel>        GetChildren()                               { return this.subWindows; }
            public  float           GetTotalWeight()                                             {
                float returnValue=Weight;
                for(int i=0; i<subWindows.Count; i++)   returnValue += subWindows[i].GetTotalWeight();
                return returnValue;
            }
            public  float           GetWeight()                                       {return this.Weight;}
            public  void            SetWeight(float h)                                {this.Weight=h;}
            
        }
    }
}
