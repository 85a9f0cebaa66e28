/*
 * Holds an achievement's id and changeable progress, read from keys "i" and "p" of a dictionary.
 */
using System.Collections.Generic;
namespace NativeComm.components.gamelib {
    public class Achievement {
        public readonly string id;
        private int progress;
        public Achievement (Dictionary<string,object> d) {
            id = (string)d["i"];
            // A long value outside the int range makes Convert.ToInt32 throw an OverflowException.
            progress = d["p"] is long ? System.Convert.ToInt32((long)d["p"]) : (int)d["p"];
        }
        public int getProgress() {
            return progress;
        }
        public void setProgress (int p) {
            progress = p;
        }
    }
}
