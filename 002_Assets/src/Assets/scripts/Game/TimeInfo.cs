/*
 * Holds five settable float time values, each 0 after construction; nothing here converts or
 * updates them.
 */
using UnityEngine;

public class TimeInfo
{
	public TimeInfo()
	{
	}
	
	public float LastDiamondRefreshTime{get;set;}
	public float LastInvadeTime{get;set;}
	
	public float BuildingTime{get;set;}
	public float ResearchTime{get;set;}
	public float TrainingTime{get;set;}
}
