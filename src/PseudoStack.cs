/*
 * A List used as a stack whose end is the top. Pop and Peek return default on an empty list,
 * Pop(index) returns default past the end, and PopFirst removes the matching item nearest the top.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PseudoStack<T> : List<T> {
	public T Pop(){
		if(Count <= 0){
			return default(T);
		}else{
			T ret = this[Count - 1];
			RemoveAt(Count - 1);
			return ret;
		}
	}
	public T Pop(int index){
		if(Count <= index){
			return default(T);
		}else{
			T ret = this[index];
			RemoveAt(index);
			return ret;
		}
	}
	public bool PopFirst(T item){
		bool found = false;
		for(int i = Count - 1; i >= 0 && !found; --i){
			if(this[i].Equals(item)){
				RemoveAt(i);
				found = true;
			}
		}
		return found;
	}
	public void Push(T element){
		Add(element);
	}
	public T Peek(){
		if(Count <= 0){
			return default(T);
		}else{
			return this[Count - 1];
		}
	}
	public bool Compare(T x, T y){
		return EqualityComparer<T>.Default.Equals(x, y);
	}
}
