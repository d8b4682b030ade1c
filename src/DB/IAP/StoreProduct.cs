/*
 * Holds a product's store id, unify name and type, plus the store definition that StoreManager
 * attaches after initialization.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;


namespace DB.IAP {
public abstract class StoreProduct {
	readonly public string storeId;
	readonly public string unifyName;
	readonly public ProductType type;
	
	public Product _definition = null;
		
	public StoreProduct(string storeId, string unifyName, ProductType type){
		this.storeId = storeId;
		this.unifyName = unifyName;
		this.type = type;
	}
	/// <summary>
	/// The definition can be set only once; a second assignment throws.
	/// </summary>
	public Product definition{
		get{ return _definition; }
		set{
			if(_definition != null)
				throw new Exception("Product already initialized "+storeId);
			_definition = value;
		}
	}
	
	Action onTransactionComplited;
	
	/// <summary>
	/// Запрос покупки
	/// </summary>
	/// <param name="onTransactionComplited"></param>
	public void BuyRequest(Action onTransactionComplited) {
		// The callback stays on the product and null is passed to StoreManager, so it runs only
		// when BuyAction reaches this base method.
		this.onTransactionComplited = onTransactionComplited;
		IAP.StoreManager.Buy(this, null);
	}
	
	/// <summary>
	/// Деёствие прив покупке
	/// </summary>
	public virtual void BuyAction(){
		if(onTransactionComplited != null)
			onTransactionComplited();
	}
}
}
