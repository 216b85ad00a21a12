/*
 * Turns semicolon-separated text into rows keyed by field id, through a schema that maps each id
 * to a column, and passes each row to a state machine before one final Apply.
 */
using System;
using System.Collections.Generic;

namespace StateMachine {
    public class CSVLoader : IDataLoader {
        readonly List<IDictionary<int, string>> Content;
        
        public CSVLoader(string content, Dictionary<int, int> schema) {
            // CR and LF both split and empty entries are dropped, so CRLF text gives no blank
            // rows.
            var data = content.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Content = new List<IDictionary<int, string>>(data.Length - 1);
            
            // skip start line because it's a comment
            for(int i=1; i<data.Length; ++i) {
                var line = data[i].Split(';');
                var row = new Dictionary<int, string>(schema.Count);
                foreach(var item in schema) {
                    // A line too short for a column simply leaves that key out of the row.
                    if(item.Value < line.Length) 
                        row[item.Key] = line[item.Value];
                }
                Content.Add(row);
            }
        }
        
        public void Fill(IStateMachine sm) {
            foreach (var descr in Content) {
                sm.AddNode(descr);
            }
            
            sm.Apply();
        }
    }
}
