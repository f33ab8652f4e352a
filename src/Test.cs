/*
 * Declares a static method whose body is empty, so calling it has no effect.
 */
using UnityEngine;

namespace IdleDefense {
	public class Test {
		public static void test () {
		}
	}
}
