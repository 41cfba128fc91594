/*
 * Holds one L-system rewrite rule: a left-hand token and weighted right-hand alternatives.
 * getReplacement returns one alternative, drawing from LSystem's shared random generator only when
 * there are two or more.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LindenmayerTool {
    public class ProductionRule {


        public string Tag;
        public string LHS;

        /// <summary>
        /// Each entry pairs a relative weight with a replacement. The weights need not sum to one,
        /// since the draw is scaled by their total.
        /// </summary>
        public List<Tuple<float, string>> RHS = new List<Tuple<float, string>>();

        public ProductionRule(string tag) {
            Tag = tag;
        }

        public ProductionRule(string lhs, string rhs, float p) {
            LHS = lhs;
            RHS.Add(new Tuple<float, string>(p, rhs));
        }

        public bool isMatch(string token) {
            return token.Equals(LHS);
        }

        public string getReplacement(string token) {
            // With no alternatives, the token maps to itself.
            if (RHS.Count == 0) {
                return LHS;
            } else if (RHS.Count == 1) {
                return RHS.First().Item2;
            }

            float maxProbWeight = 0;
            RHS.ForEach(s => maxProbWeight += s.Item1);

            // For example, weights 1 and 3 with a draw of 0.3 give 1.2. That falls in the second
            // range, [1,4], rather than the first, [0,1].
            float weight = (float)LSystem.I().RndGen.NextDouble() * maxProbWeight;

            float probWeightIter = 0;
            foreach (var subrule in RHS) {
                if (probWeightIter <= weight && weight <= probWeightIter + subrule.Item1) {
                    return subrule.Item2;
                }
                probWeightIter += subrule.Item1;
            }

            return RHS.First().Item2;
        }
    }
}
