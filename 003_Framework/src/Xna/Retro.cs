/*
 * Recolors a 2D texture through a palette-lookup shader, drawing it either to the screen or into a
 * render target that this object owns. Built-in palettes are kept as base64 gzip strings, decoded
 * at most once per mode into textures held in a static cache shared by every instance, and chosen
 * lazily by the PaletteTexture getter from the current Mode. Each draw call first refreshes the
 * sketch texture and pixel size, then begins an immediate-mode sprite batch with this effect,
 * picks a technique from saturationLevels and binds the palette and sketch textures to sampler
 * slots 1 and 2 before drawing. SetParameters pushes the palette's size, stride and saturation
 * offset to the shader.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using StringExtensions = Galsavel.Framework.StringExtensions;
#endregion

namespace Galsavel.Framework.Xna
{
	/// <summary>
	/// Attaching to a texture 2d changes its color. 
	/// It simulates the palettes of old computer and console color systems.
	/// </summary>
	public class Retro: Effect2D
	{
		#region Declarations
		/// <summary>
		/// Palette textures already decoded, keyed by mode and shared by every Retro instance; each
		/// texture is created on the graphics device of whichever instance first asks for that
		/// mode.
		/// </summary>
		private static Dictionary<RetroMode, Texture2D> defaultPalettes = new Dictionary<RetroMode, Texture2D>();
		/// <summary>
		/// Built-in palette sources: the Point gives the palette texture's width and height in
		/// pixels, and the string is gzip-compressed pixel bytes in base64. Every mode except
		/// Custom needs an entry here, or the lookup in InitializeDefaultPalette throws
		/// KeyNotFoundException. The widths are 38 or 380, so the saturationLevels worked out from
		/// them (width / 38) come to 1 or 10.
		/// </summary>
		private static Dictionary<RetroMode, KeyValuePair<Point, string>> paletteData = new Dictionary<RetroMode, KeyValuePair<Point,string>>()
		{
			{RetroMode.CGAM4Palette1HighIntensity, new KeyValuePair<Point, string>(new Point(38, 14), "H4sIAMv271IA/+2T4Q6DIAyEef+XZn6Tc51pOaP+2BJJ6hmK7ceBrbW+j956Px3Lp+9v0QtDTNTiPdOSkb7sgXFU19X2Ka6oJQe9XdBRjLZ7vUA81Pp1v5wls/xNdn3uPPbzD2TKXBLL1HZk5BlO11X+qXP80lE/Y3FzdBSb716v2Hio9/hVGzUy/+RXesndxVKe/d5wweQXtXjPtOSMDGJxOs7Jibiilhz0dBFZXfNJXjyZT/KvZIkMziflJywx9QKWodKNUAgAAA==")},

			{RetroMode.CGAM4Palette1LowIntensity, new KeyValuePair<Point, string>(new Point(38, 14), "H4sIAMv271IA/+3VUQ6AIAwD0N3/KFxSrbGkwS5MTfzig0xB9NEEjIhtbC3a9rq1ay7qh0YTHLh2NTWqAWup3BetdGlNHZUc1VY0uFzpcTkxv9Sphh/yiuN7bxvWjrkugyd9zOt0YA/gvWNNnGqgZVartu7SfZk4TvNkTK1Vg3uuu1xOzC2xqGGWE8edwfV118qrtCdcXum5sM6v278R+a288vN3B0PhPrRQCAAA")},

			{RetroMode.CGAM4Palette2HighIntensity, new KeyValuePair<Point, string>(new Point(38, 14), "H4sIAMv271IA/+2VjQqAIBCDfUnf/1GuRg1G3tEyCAKRc/6U97nEWmtxjeg9piPOd6EvgkzgQDvTklEZsBenb7KSS7XkcHxUNpMh85U8mU/0r+RUhg/86nu+2YK9o2QePBmjX1gL7UyPTGOtDJh1+i4buVRHAn9E2VyG7DnyIPPy6/78/cmv8l5Y99fwb8R3XX7V538DipVz9FAIAAA=")},

			{RetroMode.CGAM4Palette2LowIntensity, new KeyValuePair<Point, string>(new Point(38, 14), "H4sIAMv271IA/+3UWQqAMAwE0FzSS/aSmogjoyQmVhBcPkK0tfA6lYrIuK+mY901LGutXyiYzGHPXg+NbLC1lfeiFS7uoaOSI9uKBi9XeLyckF/oZMMNeUnTM+0s27ut9TI4M4a8Zofu2e2BkQ2wZL1qW11mQgWO2ZzMsbVq8L7bWP680v/vSXmF94KeczrHd8dH7q80k6PcXp7XBJgNLhBQCAAA") },
			
			{RetroMode.CGAM5HighIntensity, new KeyValuePair<Point, string>(new Point(38, 14), "H4sIAMv271IA/+2UawqAMAyDd8nd/yjVyAJF+nL742CFkrlV+xmlrTV5p/Qu0yl34P7FIBOehbWlLiN6k6GqRV5yaXU50DtLzVpksMrIg35/9wt/x2w+dlkGfNyjX+DA2lKPUTOgpnI9ylIhl1aPo7Kv2dLmQQF50PP4FRg1jnbyK51R0QzD++J8MejXDvPr+OV/7AvpvWJ1UAgAAA==")},

			{RetroMode.CGAM5LowIntensity, new KeyValuePair<Point, string>(new Point(38, 14), "H4sIAMv271IA/+3UUQ6CQBAD0L3/UfaSukVriuk4FRITEj8mRZbVR0XHGLf3mevc4ZnzsRd5YmiCA8cuS6MasDd5HVrp0iwdSY9qCw2uV3pcT+yvdKrhB32N9XlHB/eOva6Db86xr82x7tlm4VQDLV2mtpcLJk7h2MzNmlpTg7tuZ/n31T5/V+qr/F9Y33O7ht8irkOeGPaF98Kxy9KiBlq6DK10aZaOp/vjulpDg+uVHtcT+ysdauh64npovQORkqohUAgAAA==")},

			{RetroMode.EGA, new KeyValuePair<Point, string>(new Point(380, 50), "H4sIAMv271IA/+1cgXbcNgzLT/Yn85OZQBknGoItuW/dkh5vT4ZIuxEKUTCbpvv4+PjS8evXr68n4/Pz8+vJ+Nr4KCfE4PT5AMGp/aLgtoMbtCatwAucngxweTQ2iDm9nnDCs4844few8Sleaa9Lr2c1Vnr9Mb3gpfRURef98NLwX4PO+7F14b8G3bbSJ+54waOCQ8JYG/6Ld5Ag/Cw4JIy16V2Khhh54Wtj7jDWPe5xHmu3nEPkpoG1lQ/j4lV6VX3FKajz+Hs+Qd2Azt/vcuGt8NfNYexqSmU+nKu3r2L19lU8kTAJcsn4+evo7x9g9/LD579WaIhIKvPhvHiJSCmkRhlLrySQTLNOnJdeIlIKqVHG76QXvBPcHCKnA96JnEPkdEAK5BxGUi7UyfEhT/TOwSFhrNtih+3hziFhLNtii8IJIXlNfX3zetxb7WlrTOPPBBnBC/EZkSpeWSdoPutE3Uov6qN4rqvSC/rwnL5rfdHH6KXq73exevsqbidz+cl8OA9vb766i8EDPTfeP4Kxz/H+Od4B8NuND7lkjK+Nr/9wBIf2azJiPo81scyH86d8+Hzmg9zMhxyLF/VR9JqVXqoT49Lr2j/+xHmEh8InHCKnAx6KnMPwV3hsGqh0xA4jKRd6luNDnqiV4JAw1myxw9AtOKjH0+sVhVQLyQtrY+4QuavxbO+UD+PiNfsDNKE+iqVX6eXP5LueR/oYvVT9/S7Ovr4zn0/fnMl8OFdvX8XO88OHxfPx3PCKmUvOkEvGK29f5Z/VWmYxzzMfzlfrX90vXt4bSq/zz/Jd6bHKV339//UF74RPOEROBzwSOYfhs+1+RjgUYoeRlAs9y/EhT9RVcEgYa6K/xvqCUWfBofp7PZPPzqD2z4xlE1vIfcR6mDtULjkuXrNuWR+dl16lF2rg6sPzmFG9fRVnX9+ZX3HJ+cyHc/X2Vew8P86HeD6eu9NoxUvP3G787GxmFvOcGmXc5aHPFa//v/+qfbz2rFz9WSfOtZ5343eqe3gn9HKInA54JHIOw2fb/YzYI8QOIykX7p3jQ57Yx+CQMNaUvj72+/D0zqH6ez0Dz2qdZ1FRNrGF3Eesh7lD5ZLj4jXrlvXReelVeqEGrj48jxnV21dx9vWd+RWXnM98OA/v/zzeSRsILu1N1d9JG5jXv5qTS0acuY/G5wmCF/ZlD6/YjHzmw/kTPuS/x4e8x/pXM3LJWLyu1Brvx9Lr2rOyelknzqu+skLnOTUKL/1h/T08St8B8PjwLoNwKX0HQI3ucTOeleoR9cIaMT8waoz96433YxX82ozeY2c+5Fm83Luy9NK6Ylz1dd2L5XP4Vno1r6KXrfp5vb/T0+dnnF9pjlwyqrevYvX2VawcXJz5vObw/AcD5+/Jf46H5l5c0j4+4YRnn3DCszuf4jVULb2GFjuz0mtHpfHME73CO6u/D8mg4NXn5V/wd3irQ+P9+Jr0VMWxY2OG9clD0XErXqWX1hXjUVVjVvX15ucx9YXav6/i3LvvzJ1fae7lX8Irahh/t4x+dIGrfl7vKwcXO17g8mSMU7c3czw0V7yGlqqNi0uv0otndiixN3P1pLnvXl/V38/9oe4h4tc+ur6e/b7xf1RSvKMMuirDWsg7jKRcilfpVfVVf97OfiEWEeHLJ6SPXvX0+f5OT5+fcTw0d8UranrR17Pv1/59FSsHFzte7BN20fn7Xc7x0FzxGgqqNi4uvUovntehxN7M1ZPmvnt9VX8/94e6h4hf+1j9/fTnj9Jr9gtogqzDSMql6qv0ip621YziXF2+rlhvUloRvuqr+nsnz5Rzen0cP/u5i9ilvnd7OJEwieLVq/yu1rNspVfpxfP6juex+vu5r8j+wPnLJ6b+vv3cf3z/vv/8P2uJiJrq7+sZnfdjPXqXIrlkLF6lV9VX/v59ncfsD5y/fOLH9Pf9/+MAH+3fp79GfL8ezzmE//bv5w+kJnfo9Oqe3td6Mu/vAPwbYLwDOmKu444P7xWvoRs1ucPSq/TSs5rP4d9+Hn9mfz97vfN27J16O2N4AvYZH8WePV9fPoF3Cft5RdyT4WppVVPKh/GZUY+K17x/pdd9D0F9FKu+xrsQ2qg+Gv9Ivaq/d9s25V6+mvRSb9+NUTf0fCLrK+NEwiSK1zijRp4pVXqVXnpO3+k8Vn8/v8cnk2iJl09Ufz/1PaXX8FC+r6EJ5vgo9uz5WvU160Tdzkr1qPT6Tb1SvwrvfzLwvZEnw+2b5l77KLyiD46fv5+/lxPvrMaFCE543iFqCPmMysHFjpf2Cbsx1o7fT0LkdDgemiteQzfVxsWlV+ml5/SdzmN4ZPNWh8jpCK9seYfI6cCZQ85hJOXC8+j44F7k4dfi/VgD++gQ+4l8RiyLGB/Fnj1fyStqBe8irKd4cMj1hK+N2CFyOrAqcvgo9uz5WrxmnajbWakelV6l11ufR3jWMdTbVzE89Mlw509z5JIxvP3j8PgNDG9vh34XlYOLM5/XPDz/+Dvaxqu/A64RPtReU93jN9Dx0NyLS9rHFQ+9X7zw7r7et9JreETUW9W9HsNX/N3PY/fSH9bfG8+Ht+PMOoTHqvdjg5B32LPn69hHrIP6PzDWZb8/ewaWwLMOnfc7PuR5ZtSj4lX7WPVV5zH7xr1PjHf3qp/X+/DQJ8Px0NzwrzOvqOlmfDuo3r6KlYOLHS9weTLC35vx76LjobniNfRUbVxcepVePLO755DPuXrS3Hevr+rv5/5Q9xDx2Efp79nnX3g/aqW/o2ZkHWXEWogd9uz5WrxKr6qv1N/XeTwbxBENnzj30drD38VPens8u/O54tVruvp71dDpxf5lF/P7ZmeuHFxcvKqPZv3t1FR+xtWT5qq+fq++qr+f+0OtLcSjvqq/x9nEh9ij87X0GvpQJ+JZqR6VXqVX72n/9PcBqr93509z4zwOvdi/7CLO+5OhHFxcvIamTh/NlV6lF8/rk7N4967ONfbd66v6+7mvyPvH+djH6u9Z+0RqlLH0muuq9MLPVI/3TZ6jdqiPYq4rzqu+flev0a/efa/e3Xv3799/Hn9Hu4v4ocyo5V1kcd/gqPuxj7t8+Fzx6j9nRT1WWHqVXldH8rufx+rv5/ek28uxj+f+vnvDx9eVR8Ab8OdHh9b72+La3zAuXhDn0IdYelV9pX8PU+fRuUT++8fRF7oe/i73X/b32Edw2cHg1Z6PnwlqvrBCr9A5O/x+6AUuTwa8Cs8Dt8aZgo2KV9LSKnROll6lF8/sO57Hn9jfY7/U+7PHx37i34Idnk+M/cXPhcJv8bnCfvd0pU/ga2HuMNbBmmnkmkLexcGD74Di9Xonll7nOst1xbmrJ9Wt6mucyXfXiz4GvOvl3b3w2Af/xvZkoBdB5sO5evsqzt4f+3t4/FWff0HllCaXjDxzu5hr7XQG6fWKJwY+yHw43+XD54rX8ANqcoelV+nlT6P/vsldLbl7f7K+4J3wCYfI6YBnIucwfFb8H7qEzxp0mtGzHB/yhEbBIWGsjb4a619g6Hh4f6xd/b398wb0g1anAcFKr9Kr1QbOIWqEGOcNZy6NOGstvsOqr6HZnU7/5nmkv9JL1d/vYufvd7nw2MUl8+FcvX0VZ88PHQ+PR97FC0pxm1wy5vremec9xXw5NohlPpzvcMnPFK9x7rIuV/PSq/S6Opo8gxmv6ugq/yfrC94Jbg6R0wHPRM5h+Gy7nxG6IHYYSblQJ8eHPKFTcEgYa6K/wPoXGDqCy1WfyrxwQkhe+NqYO4x1sXYaee+Qd3Hwof9jMfJQxD35FK8miOrEWLRCWHqVXlfnkPm/+Tyy/oHq7as4+/rO3By/KZX5cN69vfP7PHjeIbi030x/z2zgRMIkyCVj9/Xu/eCzinsdNTOCHzVeSzQ8NJX5cL7iofeXPJSvkjAxuWTUdVdx8ULvsK4r6lh6lV7mKEaK5xBeirlD5/fw0vBfg87zsVj4r8EgIpcdXs7rY22cjcYrzkhC5/2xLDwXH8WePV3JC18b84Gj3491o7cfZxRnEHmHsa7zUuXD+MSoB8Wr6UB9FEuvuaeAJqoT49Lrr9eLfgF0/n6Xc/5+lzPlNKUyH87j/XLwg3euYnBATe/iRMIkyCVj9/fu/TvzOGc4W7vD8NBU5sP5Dpf8zDYf8lYSJiaXjHnNnXnx2q8t6Fl6lV7mKEaK5xDeiblD5HTAQ5FziJwOLIacw0jKZYcXajs4JIx1W+ywPdw5JIxlW2xROCEkL6yNuUPkdMTaLe8QuWlgseJVepk609pC7OqK+am2ruqKedSefKrumyDUR1G0Qvjd9SI/oHr7KlZvX8VGnimV+XCu3r6KwSPOwSZOJEyCXDK683eXs+cPNXQ1DA9NZT6c33Fw9y7XL17T+xv6lV5zX+PqirnS6/voBe+ETzhETge8FDmHzu/hT+G/BtW7ENOzHB/yRB0Fh4Sxdosdtoerv4c2aYQmLXaI3DSwOcg77NnTlfuINTF3mPlw7vjg3sSHHB0f8jwx6kHxajpQH8XSa64zaKI6Mf6BerH+gertq9j5+13OyDOlMh/O1dtXMThgj3ZxImES5JKRHrWLUTeold1heGgq8+F8lw+f2+ZD3krCxOSSkevtYvE6v6NXupVepZc5ipHiOYR3Yu4QOR3wUOQcIqcDiyHnMJJy2eGFug8OCWPdFjtsD3cOCWPZFlsUTgjJC2tj7tCdx1i7Pe8QuWlgseJVepk6q/rC4eifOo9Nhwc+8Q88z2xs4CgBAA==")},

			{RetroMode.C64, new KeyValuePair<Point, string>(new Point(380, 50), "H4sIAMv271IA/+2bMa5kyXFFx9eO6I5cgoYMOQLGGIegQZPu2NIsQaJBEjSJWQM9AqJcbUALaelU66Cio2++eDVooqf54wFZJzKywLiKF3l/tUB+9dVX7/r69ttv391Z33///bs764cffnjX17v/e8glkuua2KPpdz//eiSa+B7863e/OZL6nFcmPeo86aLWK4uaryzqTk/q1yua+O4rmvjunWd1Pd/19uvZizuztv362/ULL9VTO6v346HsE8m58EjiRHJ1pfeqT1zpwqM4h9SayIxR9y6vdFELjYnk+qImuURyfVGbXOIj2T7sV9Kjzq7ppMd813TSY75JemxX175H56lz5+vz+YT3ElZ/v4r19onV240xA+JEclWPMVp+/U//8NB34h9++bOH95/4n//9r49zSP3OpEedJ13MMXquiB7OIXPeiQ7yidSdHntUeaVHvavr+e/b7dd5yupcGW+/vtx+4aW8x8Tq+Xg7+8Tq+3gk+0RydaWuOVNJjzqr51OLPcTDTqQu57B7fd9f6WLW0ZGol1Ymj++e7x4dPCeurg//Zp76ZH77tf3qf5ve+n3UX/XS6vGnGE+9s6q3G3MHiRPJVT3G6Kgen/ZXXo9WPEAmz0961HnShaarhaarhaarRd3psUeVV5o4u9LE2ZUmzu48VY/x6jp3zh5Vbr+2X5/6PuKdzFgiORdeSZxIzoVHEieSqyu9Tec96VEn94BzSK1OekS+krrsIZ51xStd1EJHIjlqnMgZtU/US09cXR/279Qn89uv7dfex/e3QF+t1Nsn6u0Tq7cbU504kVzVY6y3X5H32j2+7vEA9jB5fdKjzpMufP1qoelqoeVqUXd67FHllSb/Fq2u5///fvt1nrI6V8bbry+3X3go7zGRnAuvJE4k58IjiRPJ1ZW65kwlPepk3jiH1OpM3k9d8vDk+eavdFELHYnkqHEiZ9Q4kTOeE1fXh/079cn89mv7tffx/S3QVyv19ol6+8Tq7cZUJ04kV/UY6+1X5L2i50Q8gHOYPD/pUedJF75+tdBytdBytag7Pfao8kqTf4tW1/6+n2aL8zpXxjtf587Zo8qfUr/wULQlknPhlcSJ5Fx4JHEiubpS1+xT0qNO+sc5pFZn8nzqkocnzzd/pYta6EgkR40TOaPGiZzxnLi6PuzfqU/mt1/br72P72+Bvlqpt0/U2ydWbzemOnEiuarHWG+/Iu8VPSfiAZzD5PlJjzpPuv7lT988vP2K6OEc/vv//PYjood8InWnxx5VXunhb5F65Ora93iaszpXxjtfp25l//op9QsP5T0mknPhlcSJ5Fx4JHEiubpS15yppEedeBbnkFry5PXkqStPnm/+ShfvDh2Jemll8tIr76c2OhIfyfZhv5IedVY9zt7q2vfY56yN1mO78/X3dR99n1Bvn6i3T6zebswQESeSq3qM0YNPTUQP34P42YnU57wy6VHnSRe1XlnUfGVRd3rsUeUrmvjuK5r47p2n6jFeXefO2aPK7df2687dPHfpeeJc4aHEieRceCdxIjkXHkmcSK6up5pndEcX9wAtkFoT6Rl17/Kp5hmpi1rEieT6oia5RHJ9UZFc4iPZPlbX9mvna+9j9YtmEY+tPlGpt0/U2ydWbzemOHEiuarHWG+fWL0fz2SfmLw/6VHnSVf39mnfvX3aU3d67FHlpKOfTzr6+aSJ86rHuNed9r3utF9dH/9+uOrZ9uvt9QsP5T4mknPhncSJ5Fx4JHEiubrSvOkNSY868QnOIbUmMvPUvcsrXdRCRyK5vqhJLpFcX9Qml/hItg/7lfSos2s66THfNZ30mG+SHtvVte/Reerc+fp8PuG9hHr7RL19YvV2Y8yAOJFc1WOst0+s3s9MsU9M3p/0qPOkizl+ZaU5v8pRd3rsUeUrmryLVzr62aSJ86rHeHWdO2ePKrdf269+99L+3KXniXOFhxInknPhncSJ5Fx4JHEiubqeap7RHV3cA7RAak2kR9S9y6eaZ6QuahEnkuuLmuQSyfVFRXKJj2T7WF3br52vvY/VL5pFPLb6RKXePlFvn1i93ZjixInkqh5jvX1i9X48k31i8v6kR50nXb/4x/94ePnEX/35L4/vQfTcJXWnxx5VTno8X13v/ze29mPi9mv79aXfRzwUr0gk58I7iRPJufBI4kRydaXe6VtJjzr5PcM5pJbkvrK/6/F8Dz2dV7qohQ5JTfYnr8AjOHvF49HD07m6Pv5bmfpk37Zf269+L9/6fdRf9VL9/Yp6+8Tq7cbcQeJEclWPsd4+sXq/fwN4v+Qrqc++MulR50lXn6XTnlroqSSeFnWnxx5VnnT0fNWjvkkT53eeqse41z/tV9eP/x297/Gb428v5+0tzxceyn1MJOfCM4kTybnwSOJEcnUl39Abkh51MtOcQ2pJ3if7Tn+/856pP/FKF7XQIanF3lnqpBa5RHSRr4va7BMfyfZhv9QjV1dr1P9vt187X2/5Pjr/UG+fqLdPrN5uzLUjTiRX9Rjr7ROr9+N77PHOzuT5SY86T7q6t5/2aEBPJfG0qDs99qjypKPnqx71TZo4v/NUPca9/mm/uvb3/TRjzlTlaZ56/i3PFx5KzxLJufBM4kRyLjySOJFcXemd+v6SHnXiTZzr6ZL3Su3OT/n7nv9sdCSig3wls0Uu8VP+vk961Fn1qC/pUefq2vfo3fQ+7nx9/O8ie1T5U++X+qDePlFvn1i93ZjeECeSq3qM9faJ6NH7Jb5GvpL67CuTHnWedOmdE6mFnkriaVF3euxR5aTH86pHfZMmzu88VY+xdSeurv19P82YM1U5zZXnb3m+8FB6lkjOhWcSJ5Jz4ZHEieTqSu/U95f0qBNv4lxPl7xPanfu7/v9veqsOV/MCHEi80S+Eo8gl7j/Htp+fSnz5fzrpfr7FfX2idXbjekLcSK5qsdYb5+IHr3/3777r4f3J1KffGXSo86Tru4Jp339PUFd9ndI3emxR5UnHT2/un787+g778/3PL1Dzuv7M+7v67Tf97jvcZoxZwoPJU4k58JLiROr7+OR7BPJ1ZU03tGFp6NFb5fcB2pzFzupS/4Or3RRA42J6Oh3krtIzrs/kdroTHwk24f9SnrUubqeTdt+7Xy95fvo/EO9fWL196u4ersxN484kVzVY4we3tFEtPC97vV9nzw/6VHnSRe1Xln4+CuLutNjjypf0cR3X9Hk36LVdf9dTr3ivL4/432P587Zo8rt19wvPJSeJZJz4ZnEieRceCRxIrm6kjrfX9KjTt4r55BaE/Eo6t7llS5qoSORXF/UJJdIri9qk0t8JNuH/Up61Nk1nfSY75pOesw3SY/t6tr36Dx17nx9Pp/wXkK9faLePrF6uzFmQJxIruox1tsnVu9nptgnJu9PetR50sUcv7LSnF/lqDs99qjyFU3exSsd/WzSxHnVY7y6zp2zR5Xbr+1Xv3tpf+7S88S5wkOJE8m58E7iRHIuPJI4kVxdTzXP6I4u7gFaILUm0iPq3uVTzTNSF7WIE8n1RU1yieT6oiK5xEeyfayu7dfO197H6hfNIh7b/wU8/0xk4CgBAA==")},

			{RetroMode.Vic20, new KeyValuePair<Point, string>(new Point(38, 50), "H4sIAMv271IA/+2YoY4UQRRF51twSP4AywegSXBICAKJIwgcHvTKCSE4JIYg15Gg9wOwzZ7qvZlXd273VK9ikpmk6tS721Pv5G2r2e12k683Dx9MW9a3F8+nLWsa+MgJD86JyREP8sTkiAp5Ygttk1cl/a5eP2l9R0g/noM3X96fpCnEUj5pTppfcqsucnJWR5pTJ7bQNnlVcv+WRT+ehyPLFGIpH+7lnJgcq4ucnNWR5tSJLbRNXpXc//3Xq+Y4Qvrx3Nx3f5KmEEv54LI0r+RWXeTknKaD49x8f+fgPFaTVyX332fhwfcSyQ7r2MMT+XAf58TkmHrL6dDfXXxOqt1qai5yE7n/6ef5HRvlxz+80/tpjMcenlSXpXmtueHC3yuz23TnfEx3opZXJX22LDy2rOThmXzw4JyYHPEgT0yO9CVPbKFt8qpMHmtZ8ljLTCGW8qHvZV5xRF14bvN6d/27vdcj5F3iucQft1Mgr+wGs1CMzCu5JQe5VQc50Z6cj3NO+11eldx/n0U/vlfJ2VdvkCv5cB/nxORYe4+68B0+zjntd3lVJo+RLLmS+eoNciUf+l7mlWdU03Oa1+NHH9r7P8q3L3+25xN5t8gr61yWzpoXDpwTeffcMTnwnDuopj9ufJxz2u/yqsRhy6L3ltUb5Eo+aU6aX3LEgzwxOdKdPLGFtsmrMnmsZcljLTOFWMqHvpqPMznRlzwxOdGcPLGFtsmrMnmsZcljLTOFWMqHvj4n1cmJvuSJyYnm5IkttE1elfS7eva19R0h/XgO3nz6e5KmEEv5rM0ruVUXOTmrI82pE1tom7wquX/Loh/Pw5FlCrGUD/dyTkyO1UVOzupIc+rEFtomr8rksZZVx+qydDaFWMqHvpd5xRF14bnNq/2Gf/u/HSHvUfvtfpDdYBaKkXklN1zIE5Mj7ckTW2ibvCrpt2XRb8syhVjKBw/OickRD/LE5Ehz8sQW2iavyuSxliWPtcwUYikf+l7mFUfUhf/rvP4B8b3VB7AdAAA=")},

			{RetroMode.Apple2, new KeyValuePair<Point, string>(new Point(380, 50), "H4sIAMv271IA/+2bMZorRRKE5wYcAmvPwAHW5a0NPrfAwsB95nKBvcd6PBOXE4ADHt6gvzUhZeVkVrWeZmdnpOjvqy+6shpVEJUZndLAw8PDYx4fP358vGT8/N+/Hq8Zj8WVOTGH04dvvtiFv3//5cZphZ9++Wl7rsKC1jOt4PXDVx82Xiv87ds/HuGzQrSs+ChuXqOO0qVD62W98I1cn6s61HqXV4q/x/zCS+WpGSvv59+VeIXEVgONeKZCYnDIPPKc84NDRD6TecSV52sdj+XqkDXxYg/uKySmQc5wX2H0fviKR8aOj+LmNb7bpUuH1st63Xs9ysfkqZXHdzG86ppB/eUr8tE9+7u/P76T9ujFe6bqa3JcfcwKOWM8tMPMibnOLmLev5uv+Gi946O4ebm/r+pA+bNC5VGH7zG/8FJqssLK5/l3J14hsdVAI56pkJj8oeIjnpX385nEwdwnr+ZdP6h45MUe8KiQGHt1yFoe7EGsQu3foXmNunU6KW69rFesz1yLXR0qrjzq8D3kl/xVXlp5fBdbeftqHX3yFfnonv3x0BlyJqyDezyfM+O5CjMn5uISEU6zAZdLBlxmw7xGPWdasVZd8fx0PztD1i45Q541r/GcVvpZr9fTC48k7ysklgceSaxCYqtBDfJMhcRUgxUf8aQGWY/IZzIHya9LUN7QYeTFHvCokBh7d1jlPXsSr7Djo7h5jbpJlw6tl/WK9XmP9Sh/lZdmf5/N8dRrBvWXr8hH99nbqzlnRxzc4/V4As9VmDkxF5eI+PpsVPk0i8FlNsxr7INmWrFWXfH8dD87Q727Z+eW18xrPKesT55br9fTC48k7ysklgceSaxCYqtBDfJMhcRUgxUf8aQGWY/IZzIHyadLUN7QYeTFHvCokBh7d5jznDl7dtjxUdy8Rv2kS4fWy3rF+rzHepS/ykuzv8/meOo1g/rLV+Sj++zt1ZyzIw7u8Xo8gecqzJyYi0tEfH02qnyaxeAyG+Y19kEzrVirrnh+up+dod7ds3PLa+Y1nlPWJ8+t1+vphUeS9xUSywOPJFYhsdWgBnmmQmKqwYqPeFKDrEfkM5mD5NMlKG/oMPJiD3hUSIy9O8x5zpw9O+z4KG5eo37SpUPrZb1ifd5jPcpf5aXZ32dzPPWaQf3lK/LRffb2as7ZEQf3eD2ewHMVZk7MxWXA7/519P0Jwufh539svFYIl9kwr1HHmVasVddwfof39jafnN/2Xj+s+xzD/49vvbY6fY/5hUeS8xUSywOPJFYhsdVAI56pkJjqseIjntQg6xH5TObgXs/Xc/KGDiOvh0OuyyMyyhs2PHh8xsoz2JN4hR0fxc1r1E26dGi9rBc9l+ryLutRPc6T52d/n81X3r5ap/7yJb+PuHn/wWd34eE82ZdznSGewHqFmRPzyOd0j/fvGQcu8FkNuMyGeY0azrRirbpOZxfyftcZcs47zpBnzOupLqzXuTd8Iz6xeeg76++pz+z9m7cf4gMe8m3m+dSmPB9vkEdkZO3kE5wbXlEhMQ1ynfsKiT0N9pJHZMw88ty8jt4q3bI+eW69rNdWd7ku76keQ5+Dh14y8MprBvWXr5OvJl6Vx2fP3+aHs9vr8fL6jJkT84rXydvl8R2GfNryrZnjT7NhXuf3ZPT4TjPrZb3KGm3qL9dml1eKv8f82jzS/f12dJwjV0ZiJ7/H093fI8kznaQba9br/L1NunRovfy949W+d6Q+2v29f/e9hz7n9D7Su7v7bhbjd9wXWq/n3715T+dr0EneGnNodv8K+eX+/vg3W87N/df5+z9a6DeTjJ1OiqPlKe/Jb3lqxpj75DrzCkMdmNdBo04nxa3X+e9oyrEqr+5RL72DDnhJb8+z1/x2zz9bXSefSLzI8e3dtML//Hn8/X6B//710/ZchXt5lb8NKr8ikmsHPpuXTRAvg0+H5jXq2OmkuPWyXmWN3nE93nR/v/B8PJj3Dh7L1SFrp/cQPp77VM2zxzOv+org+XgTPCrs+ChuXqNu0qVD62W97r4eUx99SY/v/v7pu3X0+eoef98x8KnZwK/ydXoPhXMsexrz2qSzXn2O5dxibr1uSy/39/+j/h5/x2MrDN6Pv/NMhcS4OmTtVI/spe8ZGaPXV3zE07ye/+5rvfq8Up45vyjF7Xrz9Rj6wkt6e551f+/+Xu8i5bvwlPchv/y949grSqOI1uu2+ujhPOP7cHYf+q3Z7wHU3GzEvNK9+Li/d39/+h4S8o188veO5vuZvw8dvwe5v9/sNPY88tWtpqRPxuj5r/39MfRf7u/P3q/3ovB0jkEv96vuV6s+bNZ7RW9QboHOr75njTrp3np9nl7u788er1rMONQj7+b8vtb8//neNq/27xw6T5/j+Hci6dKh9bpBvUK/6v7+7P3qI4TuJz6vnxh0i+/D2X34XanqnxXDp2ZDZxdx4KPcn3GJa+Z17nWiLt299Xpzerm/P3v85/Q5X//zx+1MNzzkvfC3b//YfuMs8VAHW/yA/M0b/6qw46M4PnbyL2pO3zMOaF7P/7sm6zXmmfKoQ+t1g3qpxzmg+/uz95Pr8Tr5atBL3r5CefsK8Xxqr8PIR/fmZb1WeaX1Lq8UV05FdH7dVn65vz97/J4+Z+ib31AfbV4+R/77AXm7EC9/ie+Pzq/byK/4/nZ/fz7T2ONwH3XS/aqv17pqb4XqszrMnMzreF7W6/DbYfiNsMuzTifFnV+jjtKlw/eol/v7s8e7v3/5vyu4L3R++XvHG/p7Wvg92v39uTbzu1s9fUT17yvs+q0c7/oIxTMn5pGP7ld8tJ737+bav0Pzuv2+ULkFKn9W2OVTjnd5pbjz6+Xyy/392ePd37u/zx62eZN+F88YfkPBm/w7+dPfD7JOmluvZ+/K186v+N52f3/2/txTRJ10n72hm+d+ppurn+kwc2IuLhE7Hjne8cjxjo/i5vVy/ZfP8fl/D+P8ern8eo/9Pb4F74h4D/OI+BbzFfIMV4esqQ43z9R32oSsabAn9xUS05jx6/gobl7j+UqXDq2X9br3epSPgW+5v8c7s8dXc86Tel8hz3QDX8hX1En38vYVyttX2PFRPHNiLi4RV3y0vuKjde3foXmd399o1umkuPWyXqrBiKq3FSqPOpzlF56JV1RILA/2IFZht3+Mw4V5hcTkWxUf8UQj1iPymcwjqvZW2PFRPPJiD3hUSEyDPbmvkJgGe3Bfofbv0LxG3TqdFLde1uve61H+Ki/N/j6bU0fXDOovX5GP7rO3z+add+b4jHfmxFxcIsrbV8jee8aME2vVFfnofsVH63s4SbcZN/Maz3emlc9x1Mr5NfaIe2rymvzCO/GJConlwV7EKlzxYJ2rQ9bkWRUf8cSvWI/IZzKPqFxaYcdH8ciLPeBRITEN9uS+QmIa7MF9hdq/Q/Madet0Utx6Wa97r0f5q7w0+/tsTh1dM6i/fEU+us/ePpt33pnjM96ZE3NxiShvXyF77xkzTqxVV+Sj+xUfre/hJN1m3MxrPN+ZVj7HUSvn19gj7qnJa/IL78QnKiSWB3sRq3DFg3WuDlmTZ1V8xBO/Yj0in8k8onJphR0fxSMv9oBHhcQ02JP7ColpsAf3FWr/Ds1r1K3TSXHrZb3uvR7lr/LS7O+zOXV0zaD+8hX56B4OP3z1YfP4Ff7+/ZcbpxXOeGdOzMUlIn4OnxWSY/BZ4YwTa9UV+eh+xUfrKz5aN6/jOUuPFVov66VaBFVvK1zlldavyS+8FE4VVl7PXsQrXPFgnatD1qRTxUc8K8/nM4lHRB/mK+z4KB55cWY6w4zR+9mTeYXENGb8tH+H5jWeb6eT4tbLet17Pcpf5aWVx3cx6ujS8emXn7Z/BqyuyEf37P/hmy+298wKV3291iMP/h3ifC8v/Bw+KyTH9vb3kYd5zXXL+uS5z3HUL+uT59br9vWa9dGVz5MjxCskthrkFM9wyfOFxKLH6x2UEX+FQ0Q+k3lEefsKtX+HkRd7wKdCYhpVH8Fa9n74dvw6Poqb1/jbnXTp0HpZr6ouYy926/Uof5WnVh7fxdDm0kEt8s+oJqnBeEU+umf/VV+v9c47czzyEB9h5KN7cYmIf7u/3/89zXpdlvfWy3rFd5F6RflUh/KsiPItvJT7CiufZw/iFRJbDTjwDJc8X0hsDy/qAA4R+UzmEbPHd3Pt32HkxR5wrJCYRtVHsKYzE8LXvOq/c1ivMc+UW9Klw+gRzq9jTboeH07eGj228vguRi5dM/DRfIlLRPZX/77CzjtzHG+He4WZE/PIR/fUm/t79/d6dwu7vFLc+XX7v5PLI8C35BN4KZwqrHyenCVeIbHVINd5pkJi0qniI57ox3pEPpN5xOzx3bzr6xWPvNhDZ5iRNQ33E8d+wnqdf5NQPmV0fvnvCpVf4Fexh7jGv/4GefmqRuAoAQA=")},

			{RetroMode.GB, new KeyValuePair<Point, string>(new Point(38, 2), "H4sIAMv271IA/+PSEfmPjv0LDf6Tgnftd/1PCv7wfuV/QhjmJpA7QGxsNDY3gtwBEsdGY3MjyB0gcWw0NjcCAFrug6wwAQAA")}
		};
		/// <summary>
		/// Number of palette column blocks laid side by side in the palette texture; 1 selects the
		/// WithoutSaturation technique. Loading a built-in palette overwrites this value.
		/// </summary>
		private int saturationLevels = 1;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="Retro"/> class.
		/// </summary>
        public Retro(GameMode mode, string effectName = null, string sketchName = null): this(mode.Content, effectName, sketchName) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Retro"/> class.
        /// </summary>
        public Retro(Game game, string effectName = null, string sketchName = null): this(game.Content, effectName, sketchName) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Retro"/> class.
        /// </summary>
        public Retro(ContentManager content, string effectName = null, string sketchName = null) :
            this(
                !StringExtensions.IsNullOrEmpty(effectName) ? content.LoadEffect(effectName) : (content.Exists<Effect>("shaders/retro") ? content.LoadEffect("shaders/retro") : content.LoadEffect("retro")),
                content, sketchName)
        { }
        /// <summary>
        /// Every public constructor ends here with an already-loaded effect. The starting mode is
        /// CGAM4Palette1HighIntensity, but its palette texture is only decoded when PaletteTexture
        /// is first read.
        /// </summary>
        protected Retro(Effect effect, ContentManager content, string sketchName = null)
            : base(effect, true)
        {
            // Assigns the field directly rather than going through the Mode setter, so no palette
            // lookup happens during construction.
            mode = RetroMode.CGAM4Palette1HighIntensity;
            // The sketch supplies the third texture (slot 2) that every draw call binds beside the
            // palette.
            sketch = new Sketch(content, sketchName);
        }

        #endregion

        #region Methods

		/// <summary>
		/// Converts the source size into the size of one texel in texture coordinates, for example
		/// 320x200 gives (0.003125, 0.005).
		/// </summary>
		protected virtual void SetPixelSize(int width, int height)
		{
			var newPixelSize = new Vector2(1.0f / width, 1.0f / height);
			// Writes the shader parameter only when the size changes, so drawing the same size
			// over and over sets it once.
			if (newPixelSize != pixelSize)
			{
				pixelSize = newPixelSize;
				Parameters["PixelSize"].SetValue(pixelSize);
			}
		}
		/// <summary>
		/// Derives the palette layout parameters from whichever palette texture is current,
		/// built-in or custom.
		/// </summary>
		protected override void SetParameters()
        {
			// Lets the base class set its own parameters before the palette-specific ones.
			base.SetParameters();

			// Set Palette Size parameters
			var texture = PaletteTexture;
			// Reading PaletteTexture first matters: the getter may load a built-in palette and
			// update saturationLevels, which the next line divides by. In Custom mode with no
			// texture assigned the getter returns null, so a custom palette must be set before
			// this runs.
			var paletteSize = new Vector2(texture.Width, texture.Height);
			// Width of one saturation block in pixels. EGA is 380 wide with 10 levels, giving 38;
			// a 38-wide CGA palette with 1 level also gives 38. Integer division drops any
			// remainder.
			var paletteColSize = texture.Width / saturationLevels;
			
			// Full palette texture size in pixels, for example (380, 50) for EGA.
			Parameters["PaletteSize"].SetValue(paletteSize);
			// X uses integer arithmetic on the block width and Y uses float arithmetic on the
			// height. With a block width of 38, X = 18. Y is (50-2)/2 = 24 for EGA, (14-2)/2 = 6
			// for CGA and (2-2)/2 = 0 for GB.
			Parameters["PaletteStride"].SetValue(new Vector2((paletteColSize - 2) / 2, (paletteSize.Y - 2) / 2));
			// Horizontal pixel distance between saturation blocks: 38 for EGA (10 levels), and 0
			// whenever only one block exists.
			Parameters["SaturationOffset"].SetValue((saturationLevels > 1 ? paletteColSize : 0f));
        }

		/// <summary>
		/// Draws the recolored source straight to the current render target, stretched to the full
		/// viewport.
		/// </summary>
		public void Draw(SourceTexture texture)
		{
			// Updates the sketch from this frame's source before its texture is bound further
			// down.
			sketch.SketchToTexture(texture);
			// Pixel size follows the source texture, not the viewport it is stretched across.
			SetPixelSize(texture.Width, texture.Height);
			// Immediate mode applies the effect at each Draw, so the technique and texture slots
			// set after Begin still take effect for this sprite.
			spriteBatch.Begin(SpriteSortMode.Immediate, this);

			// More than one saturation block needs the technique that reads SaturationOffset.
			if (saturationLevels > 1)
				CurrentTechnique = Techniques["WithSaturation"];
			else
				CurrentTechnique = Techniques["WithoutSaturation"];

			// Slot 0 holds the sprite texture passed to spriteBatch.Draw; slots 1 and 2 carry the
			// palette and the sketch to the shader.
			GraphicsDevice.Textures[1] = PaletteTexture;
			GraphicsDevice.Textures[2] = sketch.SketchTexture;
			// White tint passes the source colors through unchanged, leaving the shader to recolor
			// them.
			spriteBatch.Draw(texture, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
			spriteBatch.End();
		}
		/// <summary>
		/// Same steps as the SourceTexture overload, but takes a plain Texture2D.
		/// </summary>
		public void Draw(Texture2D texture)
		{
			// The sketch is refreshed from the same texture that is about to be drawn.
			sketch.SketchToTexture(texture);
			SetPixelSize(texture.Width, texture.Height);
			// Immediate mode, so the texture slots bound below are in place when this effect is
			// applied.
			spriteBatch.Begin(SpriteSortMode.Immediate, this);
			
			// The technique choice depends on saturationLevels as it stands after any palette load
			// triggered earlier.
			if (saturationLevels > 1)
				CurrentTechnique = Techniques["WithSaturation"];
			else
				CurrentTechnique = Techniques["WithoutSaturation"];

			// Palette in slot 1, sketch in slot 2, matching the other draw paths.
			GraphicsDevice.Textures[1] = PaletteTexture;
			GraphicsDevice.Textures[2] = sketch.SketchTexture;
			// The source is stretched over the whole viewport, whatever its own size.
			spriteBatch.Draw(texture, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
			spriteBatch.End();
			// Unbinds the palette and sketch after drawing so later rendering does not see them in
			// slots 1 and 2.
			GraphicsDevice.Textures[1] = null;
			GraphicsDevice.Textures[2] = null;
		}

		/// <summary>
		/// Renders the recolored source at its own size into retroTarget and returns that target.
		/// The returned texture is reused and overwritten by later calls, and this object disposes
		/// it.
		/// </summary>
		public Texture2D DrawToTexture(SourceTexture texture)
		{
			// The sketch is updated first, as in Draw.
			sketch.SketchToTexture(texture);
			// Texel size comes from the source, which here matches the target size exactly.
			SetPixelSize(texture.Width, texture.Height);
			// Makes sure retroTarget exists and has the source's dimensions before it is bound.
			CheckTarget(texture.Width, texture.Height);

			// The render target switch and the sprite batch both run inside the ChangeState scope
			// on the device.
			using (GraphicsDevice.ChangeState())
			{
				// Drawing goes into the owned target instead of the current back buffer.
				GraphicsDevice.SetRenderTarget(retroTarget);
				// Immediate sort mode, so this effect and the slots set below apply to the single
				// draw.
				spriteBatch.Begin(SpriteSortMode.Immediate, this);

				// Same technique selection as in the screen-drawing path.
				if (saturationLevels > 1)
					CurrentTechnique = Techniques["WithSaturation"];
				else
					CurrentTechnique = Techniques["WithoutSaturation"];

				// Palette and sketch go into slots 1 and 2 for the shader.
				GraphicsDevice.Textures[1] = PaletteTexture;
				GraphicsDevice.Textures[2] = sketch.SketchTexture;
				// The destination rectangle covers the whole target, which has the same size as
				// the source.
				spriteBatch.Draw(texture, new Rectangle(0, 0, retroTarget.Width, retroTarget.Height), Color.White);
				spriteBatch.End();	
			}

			// The same object stays reachable through RetroTexture.
			return retroTarget;
		}
		/// <summary>
		/// Texture2D overload of the render-to-target path.
		/// </summary>
		public Texture2D DrawToTexture(Texture2D texture)
		{
			// Sketch refresh comes before any binding.
			sketch.SketchToTexture(texture);
			// Texel size derived from the source dimensions.
			SetPixelSize(texture.Width, texture.Height);
			// Reallocates retroTarget only when the requested size differs from the current one.
			CheckTarget(texture.Width, texture.Height);

			// Device state changes for this pass happen inside this scope.
			using (GraphicsDevice.ChangeState())
			{
				// Output goes to the owned render target.
				GraphicsDevice.SetRenderTarget(retroTarget);
				// Immediate mode so the parameters and textures below apply to this sprite.
				spriteBatch.Begin(SpriteSortMode.Immediate, this);
				
				// Uses the saturation technique only when the palette has several blocks.
				if (saturationLevels > 1)
					CurrentTechnique = Techniques["WithSaturation"];
				else
					CurrentTechnique = Techniques["WithoutSaturation"];

				// Binds the palette and sketch textures to slots 1 and 2.
				GraphicsDevice.Textures[1] = PaletteTexture;
				GraphicsDevice.Textures[2] = sketch.SketchTexture;
				// Fills the whole target with the recolored source.
				spriteBatch.Draw(texture, new Rectangle(0, 0, retroTarget.Width, retroTarget.Height), Color.White);
				spriteBatch.End();	
			}

			// Callers get the shared target, not a copy.
			return retroTarget;
		}

		/// <summary>
		/// Keeps a single render target per instance and replaces it only when the requested size
		/// changes.
		/// </summary>
		protected virtual void CheckTarget(int width, int height)
		{
			// Same size as the existing target: keep it, so repeated draws at one size allocate
			// once.
			if (retroTarget != null && retroTarget.Width == width && retroTarget.Height == height)
				return;

			// Any error while disposing the old target is swallowed so that a replacement is still
			// created.
			if (retroTarget != null && !retroTarget.IsDisposed)
				try { retroTarget.Dispose(); }
				catch { }

			// No mipmaps, Color format, no depth buffer and no multisampling; PreserveContents
			// keeps the target's pixels when other targets are bound.
			retroTarget = new RenderTarget2D(GraphicsDevice, width, height, 
												false, SurfaceFormat.Color, DepthFormat.None, 
												0, RenderTargetUsage.PreserveContents);
		}

		/// <summary>
		/// Releases the lazily created sprite batch and render target after the base class cleanup.
		/// The static palette cache is shared, so it is not touched here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Base effect resources are released first.
			base.Dispose(disposing);

			// The sprite batch exists only if spriteBatch was ever read.
			if (_spriteBatch != null && !_spriteBatch.IsDisposed)
				try { _spriteBatch.Dispose(); }
				catch { }

			// retroTarget exists only after a DrawToTexture call.
			if (retroTarget != null && !retroTarget.IsDisposed)
				try { retroTarget.Dispose(); }
				catch { }
		}

		/// <summary>
		/// Decodes one built-in palette into a texture and caches it, doing nothing if the mode is
		/// already cached or is Custom.
		/// </summary>
		private static void InitializeDefaultPalette(GraphicsDevice graphicsDevice, RetroMode palMode)
		{
			if ((defaultPalettes.ContainsKey(palMode)) && (defaultPalettes[palMode] != null))
				return;

			// The custom palette has no built-in palette data
			if (palMode == RetroMode.Custom)
				return;
			
			// Load palette data from base64 string
			var data = paletteData[palMode];
			// Width and height of the texture to create.
			var palDimensions = data.Key;
			// Base64 text of the gzip-compressed pixel bytes.
			var encodedPalette = data.Value;
			
			// First decoding layer: base64 to compressed bytes.
			byte[] buffer = Convert.FromBase64String(encodedPalette);
			// Receives the fully decompressed pixel bytes.
			byte[] palData = null;

			// Wraps the compressed bytes so the gzip reader can stream them.
			using (MemoryStream borg = new MemoryStream(buffer))
			{
				// SharpZipLib's GZip reader decompresses the stream.
				using (var gzIn = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(borg))
				{
					// Collects the output; 4096 is only an initial capacity, and the stream grows
					// as needed.
					using (MemoryStream outStream = new MemoryStream(4096))
					{
						// Copy buffer for reading the decompressed data one chunk at a time.
						var tmp = new byte[4096];
						int read;
						// Read returns 0 at end of stream, which ends the loop; each chunk writes
						// only the bytes actually read.
						while ((read = gzIn.Read(tmp, 0, 4096)) > 0)
							outStream.Write(tmp, 0, read);
						// MemoryStream.ToArray still returns the contents after Close, so closing
						// first does not lose data.
						outStream.Close();
						// For a Color-format texture, SetData below needs exactly width * height *
						// 4 of these bytes, for example 380 * 50 * 4 = 76000 for EGA.
						palData = outStream.ToArray();
					}
				}
			}

			// Texture2D with no format argument uses SurfaceFormat.Color, four bytes per pixel.
			defaultPalettes[palMode] = new Texture2D(graphicsDevice, palDimensions.X, palDimensions.Y);
			// Uploads the decoded bytes; later requests for this mode reuse the cached texture.
			defaultPalettes[palMode].SetData<byte>(palData);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Backing field for spriteBatch; stays null until first use.
		/// </summary>
		SpriteBatch _spriteBatch;
		/// <summary>
		/// Creates the sprite batch on first access, by which point the effect's graphics device is
		/// available; Dispose releases it.
		/// </summary>
		protected SpriteBatch spriteBatch
		{
			get
			{
				if (_spriteBatch != null)
					return _spriteBatch;
				_spriteBatch = new SpriteBatch(GraphicsDevice);
				return _spriteBatch;
			}
		}

		/// <summary>
		/// Last texel size sent to the shader; starts at zero, so the first SetPixelSize call
		/// always writes the parameter.
		/// </summary>
		Vector2 pixelSize;

		/// <summary>
		/// Owned output target, created and resized by CheckTarget.
		/// </summary>
		RenderTarget2D retroTarget;
		/// <summary>
		/// Null until the first DrawToTexture call, after that the most recent result.
		/// </summary>
		public Texture2D RetroTexture { get { return retroTarget; } }

		/// <summary>
		/// Provides the texture bound to slot 2 in every draw call.
		/// </summary>
		Sketch sketch;

		/// <summary>
		/// Current palette; null means it has not been resolved yet, or that Custom mode has none.
		/// </summary>
		Texture2D _paletteTexture = null;
		/// <summary>
		/// Lazily resolves the palette for the current mode from the static cache, decoding it if
		/// needed.
		/// </summary>
		public Texture2D PaletteTexture
		{
			get 
			{
				// A palette already assigned, whether built-in or custom, is returned as is.
				if (_paletteTexture == null)
				{
					// Custom mode never loads anything, so the getter can return null in that
					// mode.
					if ((mode != RetroMode.Custom))
					{
						// Decodes the palette only when the cache has no usable entry for this
						// mode.
						if ((!defaultPalettes.ContainsKey(mode)) || (defaultPalettes[mode] == null))
							InitializeDefaultPalette(GraphicsDevice, mode);
						_paletteTexture = defaultPalettes[mode];
						// Derives the block count from the width: 380 / 38 = 10 for EGA, C64 and
						// Apple2, and 38 / 38 = 1 for the others.
						saturationLevels = PaletteTexture.Width / 38;
					}
				}
				// A custom texture is returned as set; saturationLevels is not recomputed for it.
				return _paletteTexture; 
			}
			set
			{
				// Assigning a palette texture that is not one of the cached built-ins switches the
				// mode to Custom.
				_paletteTexture = value;
				// Passing a cached built-in texture leaves the mode unchanged.
				if (!defaultPalettes.ContainsValue(value))
					mode = RetroMode.Custom;
			}
		}

		/// <summary>
		/// Backing field for Mode; set directly in the constructor.
		/// </summary>
		RetroMode mode;
		/// <summary>
		/// Changing the mode either takes the cached palette at once or clears it so the
		/// PaletteTexture getter loads it later.
		/// </summary>
		public RetroMode Mode
		{
			// Custom is reported once a non-built-in palette texture has been assigned.
			get { return mode; }
			set 
			{ 
				// For Custom, only this assignment happens and any current palette texture is
				// kept.
				mode = value;
				
				// Use the preloaded texture if there is one, otherwise clear it
				if (mode != RetroMode.Custom)
				{
					// Only palettes already decoded are in the cache; uncached modes are handled
					// lazily.
					if (defaultPalettes.ContainsKey(mode))
					{
						// Reusing the cached texture avoids decoding it again.
						_paletteTexture = defaultPalettes[mode];
						// _paletteTexture is already set, so this getter call only returns it, and
						// the width gives the block count.
						saturationLevels = PaletteTexture.Width / 38;
					}else
						_paletteTexture = null;
				}
			}
		}

		/// <summary>
		/// Read by SetParameters and the draw calls to pick a technique; loading a built-in palette
		/// overwrites any value set here.
		/// </summary>
		public int SaturationLevels { get { return saturationLevels; } set { saturationLevels = value; } }
		#endregion
	}
}
