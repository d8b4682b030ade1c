/*
 * Drives the showroom screen by wiring a car switcher and a right-hand menu to the showroom
 * environment. When a car is picked in the switcher, the environment sets that car and returns it,
 * and the menu receives both the car and its dealer data. ShowClassSwitcher creates a class
 * switcher if none exists and hides the car list and menu. ShowCarList does the reverse: it
 * removes the class switcher and shows the car list filtered by the chosen class.
 */
using LanteTra;
using LanteTra.UI;

using DB.Environments;
using DB.GUI.Autosalon;
using DB.Cars;


using UnityEngine;
using System.Collections.Generic;

namespace DB.GUI.Controllers
{
    public class Autosalon : LanteTra.UI.GUI
    {

        TopBar topBar;
        DB.Environments.Autosalon salonEnvironment;

        DB.GUI.Autosalon.ClassSwitcher classSwitcher;
        DB.GUI.Autosalon.CarSwitcher carSwitcher;
        DB.GUI.Autosalon.RightMenu rightMenu;

        public ShowroomPreloader preloader;

        public Autosalon(DB.Environments.Autosalon environment)
            : base(environment)
        {
            topBar = new TopBar(environment, false);

            salonEnvironment = environment;
            preloader = new ShowroomPreloader();

            // The switcher is given CarSelected as its callback, so every car pick goes through
            // the environment before it reaches the menu.
            carSwitcher = new DB.GUI.Autosalon.CarSwitcher(CarSelected);
            rightMenu = new DB.GUI.Autosalon.RightMenu(environment);

        }


        /// <summary>
        /// The menu needs both the Car built by the environment and the dealer data it came from,
        /// so the environment call must come first.
        /// </summary>
        void CarSelected(DB.Cars.DealerInstanceData carData)
        {
            DB.Cars.Car currentCar = salonEnvironment.SetCar(carData);
            rightMenu.SetData(currentCar, carData);
        }


        public void ShowroomReady()
        {

        }

        public void ShowClassSwitcher()
        {
            // A class switcher is created only when none exists. ShowCarList clears the field, so
            // the next call builds a fresh one.
            if (classSwitcher == null)
            {
                classSwitcher = new DB.GUI.Autosalon.ClassSwitcher(salonEnvironment);
            }

            carSwitcher.Hide();
            rightMenu.Hide();

        }

        public void ShowCarList(DB.Cars.CarClass filter)
        {
            // Nulling after Remove lets ShowClassSwitcher know it must create a new switcher next
            // time.
            if (classSwitcher != null)
            {
                classSwitcher.Remove();
                classSwitcher = null;
            }

            rightMenu.Show();
            carSwitcher.Show();
            carSwitcher.SetCars(salonEnvironment.GetCarList(filter));


            
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}
