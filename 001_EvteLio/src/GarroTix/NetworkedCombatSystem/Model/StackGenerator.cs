/*
 * Builds lists of blip values from 1 to 3, shuffled with Combat.Random, and can adjust a randomly
 * drawn list so that its values sum to a required total. GenerateUsualStack makes up to 54
 * entries, 18 for each enabled value; GenerateFixedBlipsStack draws a requested number of them and
 * keeps the rest as an out stack. GenerateFixedBlipsAndGSStack then calls Substitute, which swaps
 * entries between the drawn stack and the out stack through PerformSubstitution and
 * FindElementToSubstitute until GetCapacity matches the target. DebugMode switches on logging of
 * each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem.Model
{
    public static class StackGenerator
    {
        /*
         * Tries to substitute needed items with items from out stack to get resulted difference.
         * 
         * Results
         * Returns false if cannot get required result. But this method already tried best to get result
         * 
         * Needed values are placed in current stacks
         */
        private static bool Substitute(int neededDifference, List<int> stack, List<int> outStack,
            out List<int> currentStack, out List<int> currentOutStack)
        {
            if (DebugMode)
            {
                Debug.LW("Called substitute for difference: " + neededDifference);
                Debug.LW("Game stack: "); PrintStack(stack);
                Debug.LW("Out stack: "); PrintStack(outStack);
            }

            // Works on copies, so the caller's lists change only when it takes the out parameters;
            // the copies keep any partial swaps even when the method returns false.
            currentStack = new List<int>(stack);
            currentOutStack = new List<int>(outStack);
            int currentDifference = neededDifference;

            // One greedy pass tries each index once, in order, and stops as soon as the remaining
            // difference reaches zero. Example: stack [3,3], out [1,2], difference 2: index 0
            // swaps 3 for 1, a change of 2, leaving 0, so it returns true with stack [1,3].
            for (int i = 0; i < stack.Count; i++)
            {
                if (DebugMode)
                {
                    Debug.LW("Performing substitution(i): " + i + "; Element: " + currentStack[i]);
                }

                int curDifChange = PerformSubstitution(currentStack, currentOutStack, i, currentDifference);
                if (DebugMode)
                {
                    Debug.LW("Substitution difference: " + curDifChange);
                }

                currentDifference -= curDifChange;
                if (DebugMode)
                {
                    Debug.LW("New result difference: " + currentDifference);
                }

                if (currentDifference == 0)
                {
                    if (DebugMode)
                    {
                        Debug.LW("Returning success result");
                    }
                    return true;
                }
            }

            if (DebugMode)
            {
                Debug.LW("Returning failure result");
            }
            return false;
        }

        // returns difference change
        private static int PerformSubstitution(List<int> currentStack, List<int> outStack, int i, int difference)
        {
            // Returns 0 and leaves both lists unchanged when no out-stack element fits.
            int substitute = FindElementToSubstitute(currentStack[i], outStack, difference);
            if (substitute == -1)
            {
                return 0;
            }

            int prevValue = currentStack[i];

            // A positive change lowers capacity: replacing 3 with 1 gives 2, which Substitute
            // subtracts from the remaining difference.
            var difChange = prevValue - outStack[substitute];

            // A swap rather than a replacement, so the combined total of the stack and the out
            // stack stays the same.
            currentStack[i] = outStack[substitute];
            outStack[substitute] = prevValue;

            return difChange;
        }

        /*
         * Tries to find the element in out stack that fits perfectly or to get
         * closest to the target difference
         * 
         * Returns -1 if cannot find
         */
        private static int FindElementToSubstitute(int element, List<int> outStack, int targetDifference)
        {
            int minimalDifference = int.MaxValue;
            int minimalElementIdx = -1;

            for (int i = 0; i < outStack.Count; i++)
            {
                // An equal value would change nothing.
                if (outStack[i] == element) continue;
                int difference = element - outStack[i];

                // Only swaps that move capacity toward the target are taken: the change must have
                // the target's sign and must not overshoot it.
                if (System.Math.Sign(difference) != System.Math.Sign(targetDifference))
                {
                    continue;
                }

                if (System.Math.Abs(difference) > System.Math.Abs(targetDifference))
                {
                    continue;
                }

                // Picks the candidate that leaves the smallest remainder, where 0 means an exact
                // fit; on ties the earliest index wins.
                var dif = System.Math.Abs(targetDifference - difference);

                if (dif < minimalDifference)
                {
                    minimalDifference = dif;
                    minimalElementIdx = i;
                }
            }

            return minimalElementIdx;
        }

        public static bool DebugMode { get; set; }

        public static List<int> GenerateUsualStack(bool enabledBlip1, bool enabledBlip2, bool enabledBlip3)
        {
            List<int> current;
            // Returns an empty list when no value is enabled.
            if (!enabledBlip1 && !enabledBlip2 && !enabledBlip3)
            {
                current = new List<int>();
                return current;
            }

            current = new List<int>();

            if (enabledBlip1)
            {
                for (int i = 0; i < 18; i++)
                {
                    current.Add(1);
                }
            }

            if (enabledBlip2)
            {
                for (int i = 0; i < 18; i++)
                {
                    current.Add(2);
                }
            }

            if (enabledBlip3)
            {
                for (int i = 0; i < 18; i++)
                {
                    current.Add(3);
                }
            }

            current.Shuffle(Combat.Random);
            return current;
        }

        public static List<int> GenerateFixedBlipsStack(int fixedBlipsCount, out List<int> remainedBlips)
        {
            var stack = new List<int>();

            // remainedBlips starts as the full 54-entry stack; up to fixedBlipsCount random
            // entries move from it into the result, limited by how many remain.
            remainedBlips = GenerateUsualStack(true, true, true);

            for (int i = 0; i < fixedBlipsCount && remainedBlips.Count > 0; i++)
            {
                int idx = Combat.Random.Next(remainedBlips.Count);
                var blip = remainedBlips[idx];

                remainedBlips.RemoveAt(idx);
                stack.Add(blip);
            }

            return stack;
        }

        public static List<int> GenerateFixedGSStack(int fixedGSCount)
        {
            // Logs an error and returns the usual stack with all three values enabled.
            Debug.LogError("Specifying fixedGSCount alone without fixedBlipsCount is not supported !");

            return GenerateUsualStack(true, true, true);
        }

        public static List<int> GenerateFixedBlipsAndGSStack(int fixedBlipsCount, int fixedGSCount)
        {
            List<int> outStack;
            // fixedGSCount is the required sum of the drawn stack. Example: four drawn blips
            // [3,3,2,2] have capacity 10; with fixedGSCount 8, Substitute is asked for a
            // difference of 10 - 8 = 2, so it swaps in lower values.
            var stack = GenerateFixedBlipsStack(fixedBlipsCount, out outStack);
            if (DebugMode)
            {
                Debug.LW("Initial stack: "); PrintStack(stack);
            }

            int iters = 0;
            int maxIters = 5;

            // Runs up to five passes; a failed pass keeps its swaps, so the next pass starts from
            // the partly adjusted lists.
            while (iters < maxIters)
            {
                int capacity = GetCapacity(stack);

                if (capacity == fixedGSCount)
                {
                    return stack;
                }

                if (DebugMode)
                {
                    Debug.LW("Capacity: " + capacity + ". Required: " + fixedGSCount);
                }

                List<int> currentStack;
                List<int> currentOutStack;
                bool result = Substitute(capacity - fixedGSCount, stack, outStack, out currentStack, out currentOutStack);

                stack = currentStack;
                outStack = currentOutStack;

                if (!result)
                {
                    iters++;
                }
                else
                {
                    return stack;
                }
            }

            Debug.LogError("Cannot generate stack with this parameters. Blips count: " + fixedBlipsCount + "; Total capacity: " + fixedGSCount);
            // The fallback ignores both counts and returns the full usual stack.
            return GenerateUsualStack(true, true, true);
        }

        public static void PrintStack(List<int> stack)
        {
            Debug.LW("Items count: " + stack.Count);
            int cap = 0;

            foreach (var item in stack)
            {
                Debug.LW("Item: " + item);
                cap += item;
            }

            Debug.LW("Capacity: " + cap);
        }

        public static int GetCapacity(List<int> stack)
        {
            // Capacity is the plain sum of the values.
            int cap = 0;
            foreach (var item in stack)
            {
                cap += item;
            }

            return cap;
        }
    }
}
