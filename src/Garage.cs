/*
 * Drives the car selection screen, with the selected index stored in DataManager.currentCar. The
 * arrow buttons step through carsArray one car at a time, and mUpdate refreshes the camera target,
 * the arrow, buy and play buttons and the lock panel after each change. Buying spends diamonds and
 * records the car through DataManager. Play switches to the Game screen only for a car that is
 * both free or owned and unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using EVP;


public class Garage : CustomUnitySingleton<Garage> {
    public GameObject menuPanel;
    public GameObject garageObject;
    public GameObject buyButton;
    public Text buyLabel;
    public GameObject playButton;
    public GameObject leftButton;
    public GameObject rightButton;
    public GameObject[] carsArray;
    public GameObject lockedCarPanel;

    public EVP.VehicleCameraController camera;

    private GameObject currentCar;

    void Start()
    {
        // Listeners are added once in Start, while OnEnable runs each time the garage is shown.
        playButton.GetComponent<Button>().onClick.AddListener(() => clickNext());
        buyButton.GetComponent<Button>().onClick.AddListener(() => clickBuy());
        leftButton.GetComponent<Button>().onClick.AddListener(() => clickLeft());
        rightButton.GetComponent<Button>().onClick.AddListener(() => clickRight());
    }
    void OnEnable()
    {
        CustomUnitySingleton<UserInterface>.Instance.setPanelEnabled();
        CustomUnitySingleton<UserInterface>.Instance.setBasePanel(menuPanel);

        garageObject.SetActive(true);
        // Only the car at the stored index stays active.
        for(int i = 0; i < carsArray.Length; i++)
        {
            carsArray[i].SetActive(i == carIndex);
            camera.SetTarget(carsArray[carIndex].transform);
        }

        mUpdate();
    }
    void OnDisable()
    {
        if (garageObject != null)
        {
            garageObject.SetActive(false);
        }
    }


    void clickNext()
    {
        if (isCarFree)
        {
            CustomUnitySingleton<UserInterface>.Instance.changeScreen(ScreenName.Game, null, null);
        }
    }

    void clickRight()
    {
        // The bounds checks keep carIndex inside carsArray before it is moved.
        if (carIndex < carsArray.Length - 1)
        {
            carsArray[carIndex].SetActive(false);
            carsArray[++carIndex].SetActive(true);

            mUpdate();
        }
    }
    void clickLeft()
    {
        if (carIndex > 0)
        {
            carsArray[carIndex].SetActive(false);
            carsArray[--carIndex].SetActive(true);

            mUpdate();
        }
    }

    /// <summary>
    /// Recomputes every control from carIndex, so it runs after each index change and after a
    /// purchase.
    /// </summary>
    void mUpdate()
    {
        DataManager.Instance.currentCar = carIndex;
        camera.SetTarget(carsArray[carIndex].transform);

        leftButton.SetActive(carIndex != 0);
        rightButton.SetActive(carIndex != carsArray.Length - 1);

        buyButton.SetActive(isCarBuyable);
        buyLabel.text = "Buy for " + carPrice;
        playButton.SetActive(isCarFree);

        // Cars at or above maxCars are shown locked whether or not they are owned.
        lockedCarPanel.SetActive(carIndex >= maxCars);
    }

    void clickBuy()
    {
        // Without enough diamonds the store panel opens and nothing is bought.
        if (DataManager.Instance.persistentObject.diamonds >= carPrice)
        {
			DataManager.Instance.persistentObject.diamonds -= carPrice;
			DataManager.Instance.buyNewCar(carIndex);
			mUpdate();
		}
		else
		{
			CustomUnitySingleton<UserInterface>.Instance.goToPanel(CustomUnitySingleton<UserInterface>.Instance.storePanel);
		}
    }

    bool isCarFree
    {
        // Playable when the car is the first one, has been bought, or the game type is Web, and
        // its index is also below maxCars.
        get { return (carIndex == 0 || DataManager.Instance.persistentObject.boughtCars[carIndex] || CustomUnitySingletonPersistent<GameManager>.Instance.gameType == GameManager.GameType.Web) && carIndex < maxCars; }
    }
    bool isCarBuyable
    {
        // Buyable only when none of the free conditions apply and the car is still below maxCars.
        get { return carIndex != 0 && !DataManager.Instance.persistentObject.boughtCars[carIndex] && CustomUnitySingletonPersistent<GameManager>.Instance.gameType != GameManager.GameType.Web && carIndex < maxCars; }
    }

    int carIndex
    {
        get { return DataManager.Instance.currentCar; }
        set { DataManager.Instance.currentCar = value; }
    }
    int carPrice
    {
        get { return CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.localItemsSettings.carSkinsPrices[carIndex].priceDiamonds; }
    }


    public int maxCars
    {
        // Starts at 10 unlocked cars plus two per gameUpdateLevel, capped at the array length;
        // with gameUpdateLevel 1 and 15 cars this gives 12.
        get { return Mathf.Clamp(10 + 2 * CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.gameUpdateLevel, 0, carsArray.Length); }
    }

}
