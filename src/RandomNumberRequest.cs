/*
 * Serializable holder for one integer, read and written through RandomNum.
 */
using System;
namespace NezBomber
{
    [Serializable]
    class RandomNumberRequest
    {
        int randomNum;

        public int RandomNum
        {
            get { return randomNum; }
            set { randomNum = value; }
        }
    }
}
