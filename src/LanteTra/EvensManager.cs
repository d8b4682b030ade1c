/*
 * Keeps one handler per event name in a static map. RegisterHandler replaces any earlier handler
 * for that name, and RiceEvent calls it with the parameter dictionary. An exception from the
 * handler goes to Console.Error, and an event with no handler goes to Console.Warrning.
 */
using System;
using System.Collections.Generic;

namespace LanteTra {
    public class EvensManager {
        static private Dictionary<string,Action<Dictionary<string,object>>> handlers = new Dictionary<string, Action<Dictionary<string, object>>>(50);
		public static void RegisterHandler(string eventName,Action<Dictionary<string,object>> handler) {
			handlers[eventName] = handler;
		}
		public static void RiceEvent(string eventName, Dictionary<string, object> param) {
			if (handlers.ContainsKey(eventName)) {
				try {
					handlers[eventName](param);
				}catch(Exception e) {
                    Console.Error(typeof(EvensManager) + " >> Исключение при обработке события'" + eventName + "' -> " + e.Message,e);
				}
				return;
			}
            Console.Warrning(typeof(EvensManager) + " >> Отсутсвует обработчик для события '" + eventName + "'");
		}
	}
}
