/*
 * Parses one sample's target row of integer strings into a one-hot vector where only the first
 * entry equal to 1 is kept and its position becomes i, so ["0","1","1"] gives [0,1,0] and i = 1; a
 * row with no 1 gives all zeros and i = 0. Name looks i up in the static _allNames, which every
 * Desired shares.
 */
namespace Multilayer_NN_lib
{
    public class Desired
    {
        public static string[] _allNames;
        int[] _desired;
        int _i;
        public Desired(string[] Desired)
        {
            _desired = new int[Desired.Length];
            for (int i = 0; i < Desired.Length; i++)
            {
                if (int.Parse(Desired[i]) == 1)
                {
                    _desired[i] = 1;
                    _i = i;
                    break;
                }
            }
        }
        public int this[int n]
        {
            get { return _desired[n]; }
        }
        public int i
        {
            get { return _i; }
        }
        public string Name
        {
            get
            {
                return _allNames[i];
            }
        }
        public bool Equal(int[] d)
        {
            if (_desired == d)
                return true;
            else return false;
        }
    }
}
